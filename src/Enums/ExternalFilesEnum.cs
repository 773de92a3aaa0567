/*
 * Identifies embedded files, exported by ResourceHelper under matching names.
 */
namespace Installer.Enums
{
    public enum ExternalFilesEnum
    {
        Framework,
        Redistributables,
        Data,
        AppInstallInfo,
        InstallerInfo,
        Description
    }
}
