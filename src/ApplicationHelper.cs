/*
 * Builds the installer's process-wide state once, in the static constructor: command-line flags,
 * folder paths and client ids, then the log file and the persisted install settings. Reading any
 * of the three properties triggers that whole sequence, including creating folders under roaming
 * and common application data and copying any legacy data. Order matters, because logging and
 * InstallConfig both take paths from Data. Other helpers, such as the analytics code, read Data
 * and InstallConfig from here.
 */
using Installer.DataModels;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Unity;

namespace Installer.Helpers
{
    public static class ApplicationHelper
    {
        public static InstallerDataModel Data { get; }
        public static InstallerStartupDataModel Startup { get; }
        public static InstallSettings InstallConfig { get; }

        static ApplicationHelper()
        {
            Startup = GetStartup();
            Data = GetInitialData();
            LogHelper.SetLogFile(Data.LogFolderPath, Data.Custom.ApplicationName);
            InstallConfig = new InstallSettings(Data.AppDataFolderPath);
            // When the settings file cannot be loaded, the current defaults are saved so that
            // later runs find a file.
            if (!InstallConfig.Load())
            {
                InstallConfig.Save();
            }
        }

        /// <summary>
        /// Converts string to System.Version or returns null if unable.
        /// </summary>
        public static Version GetVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
                return null;
            // Version accepts two to four dot-separated numbers, so "1.2.3" parses while "1" or
            // "abc" throw and give null.
            try
            {
                return new Version(version);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves the customization models from the container and validates them before any path
        /// is built. The app data folder name gets a " cn" suffix for the Chinese build, so App
        /// becomes App cn, and the Setup and Icons folders use the same name. The log and Temp
        /// folders use the plain ApplicationName.
        /// </summary>
        private static InstallerDataModel GetInitialData()
        {
            var custom = IoCContainer.Instance.Resolve<InstallerCustomDataModel>();
            var settings = IoCContainer.Instance.Resolve<InstallerSettingsDataModel>();
            custom.Validate();
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var appFolderName = settings.IsChinese ? custom.ApplicationName + " cn" : custom.ApplicationName;
            var appDataPath = Path.Combine(appData, appFolderName);

            // Legacy contents are copied before the new folder is checked or read, so an id.dat
            // from the legacy folder is picked up by GetClientId below.
            if (!string.IsNullOrEmpty(custom.LegacyCustomApplicationName))
            {
                //Migrate data when legacy personalized app name exists
                var legacyAppDataPath = Path.Combine(appData, custom.LegacyCustomApplicationName);
                if (Directory.Exists(legacyAppDataPath))
                    FileSystemHelper.CopyDirectoryContent(legacyAppDataPath, appDataPath);
            }

            if (!Directory.Exists(appDataPath))
                Directory.CreateDirectory(appDataPath);
            // Must run after the folder exists, since GetClientId may write id.dat into it.
            var clientId = GetClientId(appDataPath);
            var installerClientId = GetInstallerClientId();

            var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var uninstallerPath = Path.Combine(programData, appFolderName, "Setup");
            if (!Directory.Exists(uninstallerPath))
                Directory.CreateDirectory(uninstallerPath);
            var iconsPath = Path.Combine(programData, appFolderName, "Icons");
            if (!Directory.Exists(iconsPath))
                Directory.CreateDirectory(iconsPath);
            var logPath = Path.Combine(programData, custom.ApplicationName);
            var tempPath = Path.Combine(logPath, "Temp");
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);
            var installerRunningPath = ProcessHelper.GetCurrentProcessPath();
            var version = Assembly.GetEntryAssembly().GetName().Version;
            var isEmbedded = GetIsEmbeddedInstaller();
            return new InstallerDataModel
            {
                AppDataFolderPath = appDataPath,
                UninstallerFolderPath = uninstallerPath,
                IconsFolderPath = iconsPath,
                TempFolderPath = tempPath,
                LogFolderPath = logPath,
                ClientId = clientId,
                InstallerClientId = installerClientId,
                InstallerRunningPath = installerRunningPath,
                InstallerVersion = version,
                IsEmbeddedInstaller = isEmbedded,
                Custom = custom,
                Settings = settings
            };
        }

        private static string GetInstallerClientId()
        {
            return ResourceHelper.GetEmbeddedResourceText(ResourceHelper.ClientIdResourceName).Trim();
        }

        /// <summary>
        /// On first run the embedded installer id is copied into id.dat and returned even if the
        /// write fails. Later runs return the stored id, so it stays fixed when a newer installer
        /// embeds a different one, and a failed read returns an empty string.
        /// </summary>
        private static string GetClientId(string appDataPath)
        {
            var clientId = string.Empty;
            const string fileName = "id.dat";
            var fullPath = Path.Combine(appDataPath, fileName);
            if (!File.Exists(fullPath))
            {
                clientId = GetInstallerClientId();
                try
                {
                    File.WriteAllText(fullPath, clientId);
                }
                catch (Exception)
                {
                    //do nothing
                }
            }
            else
                try
                {
                    clientId = File.ReadAllText(fullPath).Trim();
                }
                catch (Exception)
                {
                    //do nothing
                }
            return clientId;
        }

        /// <summary>
        /// True only when all six embedded payload resources exist and are non-empty.
        /// </summary>
        private static bool GetIsEmbeddedInstaller()
        {
            var isApplicationInstallInfo = ResourceHelper.IsEmbeddedResourceExistsNotEmpty(ResourceHelper.AppInstallInfoXmlResourceName);
            var isInstallerInfo = ResourceHelper.IsEmbeddedResourceExistsNotEmpty(ResourceHelper.InstallerInfoXmlResourceName);
            var isDescription = ResourceHelper.IsEmbeddedResourceExistsNotEmpty(ResourceHelper.DescriptionTxtResourceName);
            var isFramework = ResourceHelper.IsEmbeddedResourceExistsNotEmpty(ResourceHelper.FrameworkZipResourceName);
            var isRedistributables = ResourceHelper.IsEmbeddedResourceExistsNotEmpty(ResourceHelper.RedistributablesZipResourceName);
            var isData = ResourceHelper.IsEmbeddedResourceExistsNotEmpty(ResourceHelper.DataZipResourceName);
            return isApplicationInstallInfo && isInstallerInfo && isDescription &&
                isFramework && isRedistributables && isData;
        }

        /// <summary>
        /// Flags must match whole arguments exactly and case-sensitively, so /Repair or repair is
        /// not recognized; several flags may be set at once.
        /// </summary>
        private static InstallerStartupDataModel GetStartup()
        {
            var args = Environment.GetCommandLineArgs();
            var isModify = args.Contains("/modify");
            var isRepair = args.Contains("/repair");
            var isUpdate = args.Contains("/update");
            var isUninstall = args.Contains("/uninstall");
            var isSelfUpdated = args.Contains("/selfupdated");
            var isLocalUrls = args.Contains("/localurls");
            return new InstallerStartupDataModel
            {
                IsModify = isModify,
                IsRepair = isRepair,
                IsUpdate = isUpdate,
                IsUninstall = isUninstall,
                IsSelfUpdated = isSelfUpdated,
                IsLocalUrls = isLocalUrls
            };
        }
    }
}
