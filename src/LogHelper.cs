using System;
using System.IO;

namespace Installer.Helpers
{
    public static class LogHelper
    {
        private static string _logFilePath;

        public static void SetLogFile(string folderPath, string applicationName)
        {
            _logFilePath = Path.Combine(folderPath, $"{applicationName}.log");
        }

        /// <summary>
        /// Errors raised before SetLogFile have no file to go to and are dropped.
        /// </summary>
        public static void Error(string message)
        {
            if (_logFilePath == null)
                return;
            File.AppendAllText(_logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} ERROR {message}{Environment.NewLine}");
        }
    }
}
