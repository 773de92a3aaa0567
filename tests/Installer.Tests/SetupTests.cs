/*
 * Starts the built Setup.exe, and when needed the AnalyticsServer program, under mono from the
 * test output folder, with XDG_CONFIG_HOME set to a unique temporary folder and the locale set by
 * LANG and LC_ALL. Assertions match the printed text and the files left behind.
 */
using Installer.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Runs the example Setup.exe as the setup program runs, with a fresh app data folder each time.
    /// Every run passes /localurls, so analytics only ever reaches this machine, where nothing
    /// listens unless a test starts the stand-in.
    /// </summary>
    public class SetupTests
    {
        private readonly string _configHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Named after the ApplicationName the Setup example registers; tests expect id.dat here
        /// and write settings.xml here.
        /// </summary>
        private string AppDataPath => Path.Combine(_configHome, "ExampleApp");

        private Process Start(string program, string arguments, string lang = "C")
        {
            // The program path is quoted so spaces keep it one argument; arguments are appended
            // unquoted. Redirecting output requires UseShellExecute false.
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(Path.GetDirectoryName(typeof(SetupTests).Assembly.Location), program)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = _configHome;
            // LC_ALL overrides LANG, so both are set to make the given locale the one the child
            // sees; "C" is the default.
            info.EnvironmentVariables["LANG"] = lang;
            info.EnvironmentVariables["LC_ALL"] = lang;
            return Process.Start(info);
        }

        private string RunSetup(string arguments, string lang = "C")
        {
            using (var setup = Start("Setup.exe", arguments, lang))
            {
                var output = setup.StandardOutput.ReadToEnd();
                setup.WaitForExit();
                return output;
            }
        }

        private string RunSetupWithServer(string arguments, out string serverOutput)
        {
            using (var server = Start("AnalyticsServer.exe", UrlHelper.LocalPort.ToString()))
            {
                // The first line is printed after listener.Start, so Setup runs only once the port
                // is bound.
                Assert.Contains("listening", server.StandardOutput.ReadLine());
                var output = RunSetup(arguments);
                // The server loops forever, so it is killed; what it printed, one line per
                // request, is read afterwards.
                server.Kill();
                serverOutput = server.StandardOutput.ReadToEnd();
                server.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void SwitchesPrintAsGivenAndEmbeddedIdIsStored()
        {
            var output = RunSetup("/repair /localurls");

            Assert.Contains("IsModify: False", output);
            Assert.Contains("IsRepair: True", output);
            Assert.Contains("IsUpdate: False", output);
            Assert.Contains("IsUninstall: False", output);
            Assert.Contains("IsSelfUpdated: False", output);
            Assert.Contains("IsLocalUrls: True", output);
            Assert.Contains("IsEmbeddedInstaller: True", output);
            Assert.Contains("InstallerStarted sent: False", output);
            Assert.Equal("example-client-0001", File.ReadAllText(Path.Combine(AppDataPath, "id.dat")));
        }

        [Fact]
        public void InstallerStartedReachesServerSigned()
        {
            // The '+' in the email checks the form encoding: the server URL-decodes values, which
            // would turn an unencoded '+' into a space.
            var output = RunSetupWithServer("/localurls /email=first.last+news@example.com", out var serverOutput);

            Assert.Contains("InstallerStarted sent: True", output);
            Assert.Contains("/statistics", serverOutput);
            Assert.Contains("accepted: UID=", serverOutput);
            // The server prints decoded pairs joined by '&', so a middle field appears between two
            // '&'.
            Assert.Contains("&Action=Installer started&", serverOutput);
            Assert.Contains("EmailEntered sent: True", output);
            Assert.Contains("&Email=first.last+news@example.com&", serverOutput);
        }

        [Fact]
        public void DisabledAnalyticsSendsNothingAndReportsTrue()
        {
            Directory.CreateDirectory(AppDataPath);
            new InstallSettings(AppDataPath) { AnalyticsDisabled = true }.Save();

            var output = RunSetupWithServer("/localurls", out var serverOutput);

            Assert.Contains("AnalyticsDisabled: True", output);
            Assert.Contains("InstallerStarted sent: True", output);
            Assert.Contains("Hardware sent: True", output);
            // With analytics disabled each send reports True while the server gets no request, so
            // nothing follows its first line.
            Assert.Equal(string.Empty, serverOutput.Trim());
        }

        [Fact]
        public void LicenceFollowsCultureAndResourcesAreExported()
        {
            // This folder lies outside _configHome and is shared between runs, so it is removed
            // first and only this run's exports can pass.
            var tempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExampleApp", "Temp");
            if (Directory.Exists(tempPath))
                Directory.Delete(tempPath, true);

            Assert.Contains("Beispiel-Lizenzvereinbarung (de-DE)", RunSetup("/localurls", "de_DE.UTF-8"));
            // A culture with no licence text of its own is expected to get the en-US text.
            Assert.Contains("Example licence agreement (en-US)", RunSetup("/localurls", "fr_FR.UTF-8"));
            foreach (var file in new[] { "AppInstallInfo.xml", "InstallerInfo.xml", "Description.txt", "Framework.zip", "Redistributables.zip", "Data.zip" })
                Assert.True(File.Exists(Path.Combine(tempPath, file)), file);
        }
    }
}
