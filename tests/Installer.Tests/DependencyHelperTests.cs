/*
 * Runs DependencyHelper on a temporary shell script that exits with a given code, checking that
 * exit code 0 raises InstallCompleted and 1 raises InstallError.
 */
using Installer.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Installer.Tests
{
    public class DependencyHelperTests
    {
        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void RedistributableExitCodeDecidesCompletedOrError(int exitCode, bool isCompleted)
        {
            var script = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sh");
            File.WriteAllText(script, $"#!/bin/sh\nexit {exitCode}\n");
            // The script must be executable before it is run; WaitForExit ensures chmod has
            // finished.
            Process.Start("chmod", $"+x {script}").WaitForExit();
            var helper = new DependencyHelper(script, true);
            var finished = new ManualResetEventSlim();
            Exception error = null;
            helper.InstallCompleted += finished.Set;
            helper.InstallError += ex => { error = ex; finished.Set(); };

            helper.Install();

            // The 30-second limit keeps the test from blocking forever if neither event is raised.
            Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(isCompleted, error == null);
            File.Delete(script);
        }
    }
}
