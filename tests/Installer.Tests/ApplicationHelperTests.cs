/*
 * Checks that ApplicationHelper.GetVersion parses a dotted version and returns null for malformed
 * or null text.
 */
using Installer.DataModels;
using Installer.Helpers;
using System;
using System.IO;
using Unity;
using Xunit;

namespace Installer.Tests
{
    public class ApplicationHelperTests
    {
        [Fact]
        public void GetVersionParsesOrGivesNull()
        {
            // A unique XDG_CONFIG_HOME and both registrations come before the first
            // ApplicationHelper use, in the same order as the Setup example.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            IoCContainer.Instance.RegisterInstance(new InstallerCustomDataModel { ApplicationName = "InstallerTests" });
            IoCContainer.Instance.RegisterInstance(new InstallerSettingsDataModel());

            Assert.Equal(new Version(1, 2, 3), ApplicationHelper.GetVersion("1.2.3"));
            Assert.Null(ApplicationHelper.GetVersion("1.x"));
            Assert.Null(ApplicationHelper.GetVersion(null));
        }
    }
}
