/*
 * Runs the start of a setup in a fixed order. It registers the custom and settings models, reads
 * startup flags and installer data through ApplicationHelper, and sends analytics events one at a
 * time. It then prints the licence, exports embedded resources to the temp folder and installs
 * each remaining argument. Every step prints its result, and SetupTests checks that printed text.
 */
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity;

namespace Setup
{
    /// <summary>
    /// An example setup program: does what a setup program does at its start and prints what the
    /// helpers give. An /email=address argument is sent as the entered email; other arguments that
    /// are not switches are installed in order as redistributables.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Matched exactly and case-sensitively, so a differently cased switch such as /Repair
        /// falls through to the install loop as a path.
        /// </summary>
        private static readonly string[] Switches = { "/modify", "/repair", "/update", "/uninstall", "/selfupdated", "/localurls" };
        private const string EmailArgument = "/email=";

        public static async Task Main(string[] args)
        {
            // Registered before ApplicationHelper is first used below; SetupTests looks for the
            // app data folder under this ApplicationName.
            IoCContainer.Instance.RegisterInstance(new InstallerCustomDataModel { ApplicationName = "ExampleApp", BundleId = BundleIdEnum.Default });
            IoCContainer.Instance.RegisterInstance(new InstallerSettingsDataModel());

            var startup = ApplicationHelper.Startup;
            Console.WriteLine($"IsModify: {startup.IsModify}");
            Console.WriteLine($"IsRepair: {startup.IsRepair}");
            Console.WriteLine($"IsUpdate: {startup.IsUpdate}");
            Console.WriteLine($"IsUninstall: {startup.IsUninstall}");
            Console.WriteLine($"IsSelfUpdated: {startup.IsSelfUpdated}");
            Console.WriteLine($"IsLocalUrls: {startup.IsLocalUrls}");
            var data = ApplicationHelper.Data;
            Console.WriteLine($"AppDataFolderPath: {data.AppDataFolderPath}");
            Console.WriteLine($"UninstallerFolderPath: {data.UninstallerFolderPath}");
            Console.WriteLine($"IconsFolderPath: {data.IconsFolderPath}");
            Console.WriteLine($"TempFolderPath: {data.TempFolderPath}");
            Console.WriteLine($"LogFolderPath: {data.LogFolderPath}");
            Console.WriteLine($"ClientId: {data.ClientId}");
            Console.WriteLine($"InstallerClientId: {data.InstallerClientId}");
            Console.WriteLine($"InstallerVersion: {data.InstallerVersion}");
            Console.WriteLine($"IsEmbeddedInstaller: {data.IsEmbeddedInstaller}");
            Console.WriteLine($"AnalyticsDisabled: {ApplicationHelper.InstallConfig.AnalyticsDisabled}");

            // Awaited one after another, so events go out in this order; SetupTests expects False
            // when nothing listens and True when analytics is disabled.
            Console.WriteLine($"InstallerStarted sent: {await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstallerStarted)}");
            Console.WriteLine($"Hardware sent: {await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.Hardware)}");
            foreach (var email in args.Where(a => a.StartsWith(EmailArgument)))
                Console.WriteLine($"EmailEntered sent: {await AnalyticsHelper.SendEmailEnteredEvent(email.Substring(EmailArgument.Length))}");

            Console.WriteLine("License:");
            Console.WriteLine(ResourceHelper.GetLicenseText());

            ResourceHelper.ExportEmbeddedTextResources(data.TempFolderPath);
            foreach (var fileId in new[] { ExternalFilesEnum.Framework, ExternalFilesEnum.Redistributables, ExternalFilesEnum.Data })
                Console.WriteLine($"{fileId} exported: {ResourceHelper.ExportEmbeddedResource(fileId, data.TempFolderPath)}");

            foreach (var path in args.Where(a => !Switches.Contains(a) && !a.StartsWith(EmailArgument)))
            {
                var dependency = new DependencyHelper(path, true);
                // A fresh event per path, so one install's signal cannot release the wait for the
                // next.
                var finished = new ManualResetEventSlim();
                // Both handlers are attached before Install is called, so an outcome raised during
                // the call is still caught.
                dependency.InstallCompleted += () =>
                {
                    Console.WriteLine($"{path} installed, IsRebootForced: {dependency.IsRebootForced}");
                    finished.Set();
                };
                dependency.InstallError += ex =>
                {
                    Console.WriteLine($"{path} failed: {ex.Message}");
                    finished.Set();
                };
                dependency.Install();
                // No timeout: the next path starts only after one of the two handlers has set the
                // event.
                finished.Wait();
            }
        }
    }
}
