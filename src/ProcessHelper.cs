using System.Reflection;

namespace Installer.Helpers
{
    public static class ProcessHelper
    {
        /// <summary>
        /// The setup program's own file. Taken from the entry assembly, since under Mono the
        /// process's main module is the mono binary.
        /// </summary>
        public static string GetCurrentProcessPath()
        {
            return Assembly.GetEntryAssembly().Location;
        }
    }
}
