/*
 * Runs one dependency installer executable quietly on a BackgroundWorker thread and reports the
 * result through events raised from RunWorkerCompleted. Install starts the worker, which waits for
 * the child process and records its exit code. An exception thrown in the worker becomes
 * InstallError, while a clean finish raises InstallCompleted.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Installer.Helpers
{
    public class DependencyHelper
    {
        private readonly BackgroundWorker _bgWorker;
        public string Path { get; }
        public bool IsRedistributable { get; }
        public bool IsRebootForced { get; private set; }
        public bool IsCanceled { get; private set; }

        public event Action InstallCompleted;
        public event Action<Exception> InstallError;

        public DependencyHelper(string path, bool isRedistributable)
        {
            Path = path;
            IsRedistributable = isRedistributable;
            _bgWorker = new BackgroundWorker{WorkerSupportsCancellation =  true};
            _bgWorker.DoWork += (o, e) => Install(e);
            _bgWorker.RunWorkerCompleted += (o, e) => OnInstallComplete(e);
        }

        public void Install()
        {
            _bgWorker.RunWorkerAsync();
        }

        private void Install(DoWorkEventArgs args)
        {
            IsCanceled = false;
            using (var installerProcess = Process.Start(Path, "/q /norestart"))
            {
                installerProcess.WaitForExit();
                // Exit code 3010 sets IsRebootForced. Only redistributables are checked: exit
                // codes 0, 1638 and 3010 count as success, and anything else throws and reaches
                // InstallError. Other dependencies never fail on their exit code.
                IsRebootForced = installerProcess.ExitCode == 3010;
                if (IsRedistributable && installerProcess.ExitCode != 0 &&
                    installerProcess.ExitCode != 1638 && installerProcess.ExitCode != 3010)
                    throw new Exception($"Unsuccess install of redistributable {Path}.");
            }
        }

        private void OnInstallComplete(RunWorkerCompletedEventArgs args)
        {
            if (args.Cancelled)
                IsCanceled = true;
            if (args.Error == null)
            {
                InstallCompleted?.Invoke();
                return;
            }
            OnInstallError(args.Error);
        }

        private void OnInstallError(Exception ex)
        {
            InstallError?.Invoke(ex);
        }

    }
}
