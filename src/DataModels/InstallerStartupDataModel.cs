/*
 * One flag per startup switch; SetupTests expects a flag true only when its switch, such as
 * /repair, is passed.
 */
namespace Installer.DataModels
{
    public class InstallerStartupDataModel
    {
        public bool IsModify { get; set; }
        public bool IsRepair { get; set; }
        public bool IsUpdate { get; set; }
        public bool IsUninstall { get; set; }
        public bool IsSelfUpdated { get; set; }
        public bool IsLocalUrls { get; set; }
    }
}
