using Installer.Enums;
using System;

namespace Installer.DataModels
{
    public class InstallerCustomDataModel
    {
        public string ApplicationName { get; set; }
        public string LegacyCustomApplicationName { get; set; }
        public BundleIdEnum BundleId { get; set; }

        /// <summary>
        /// ApplicationName names the installer's folders, so it must be set.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrEmpty(ApplicationName))
                throw new InvalidOperationException($"{nameof(ApplicationName)} is not set.");
        }
    }
}
