/*
 * Two settings flags, both false until set.
 */
namespace Installer.DataModels
{
    public class InstallerSettingsDataModel
    {
        public bool IsChinese { get; set; }
        public bool IsBetaTest { get; set; }
    }
}
