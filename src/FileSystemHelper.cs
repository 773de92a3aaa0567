using System.IO;

namespace Installer.Helpers
{
    public static class FileSystemHelper
    {
        /// <summary>
        /// Copies every file and subfolder, creating folders as needed and overwriting files that
        /// already stand in the target.
        /// </summary>
        public static void CopyDirectoryContent(string sourcePath, string targetPath)
        {
            Directory.CreateDirectory(targetPath);
            foreach (var file in Directory.GetFiles(sourcePath))
                File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)), true);
            foreach (var directory in Directory.GetDirectories(sourcePath))
                CopyDirectoryContent(directory, Path.Combine(targetPath, Path.GetFileName(directory)));
        }
    }
}
