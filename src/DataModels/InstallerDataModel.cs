/*
 * Holds the paths, identifiers and version an installer run works with, plus the custom and
 * settings models; every member is a plain settable property with no checks.
 */
using System;

namespace Installer.DataModels
{
    public class InstallerDataModel
    {
        public string AppDataFolderPath { get; set; }
        public string UninstallerFolderPath { get; set; }
        public string IconsFolderPath { get; set; }
        public string TempFolderPath { get; set; }
        public string LogFolderPath { get; set; }
        public string ClientId { get; set; }
        public string InstallerClientId { get; set; }
        public string InstallerRunningPath { get; set; }
        public Version InstallerVersion { get; set; }
        /// <summary>
        /// SetupTests expects True for the example Setup.exe.
        /// </summary>
        public bool IsEmbeddedInstaller { get; set; }
        public InstallerCustomDataModel Custom { get; set; }
        public InstallerSettingsDataModel Settings { get; set; }
    }
}
