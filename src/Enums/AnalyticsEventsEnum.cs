/*
 * Names the analytics events that can be sent; None is first, so it is the default value 0. The
 * example Setup sends InstallerStarted, Hardware and, through its own method, EmailEntered.
 */
namespace Installer.Enums
{
    public enum AnalyticsEventsEnum
    {
        None,
        InstallerStarted,
        Hardware,
        CidUpdate,
        LicenseAccepted,
        EmailEntered,
        EmailSubscriptionChecked,
        EmailSubscriptionUnChecked,
        SwitchTrackingOn,
        SwitchTrackingOff,
        InstallStarted,
        UpdateStarted,
        RepairStarted,
        UninstallStarted,
        InstalSuccess,
        UpdateSuccess,
        RepairSuccess,
        UninstallSuccess,
        InstalledAppLaunched,
        InstallationCanceled,
        FatalError
    }
}
