namespace Installer.Helpers
{
    /// <summary>
    /// The /localurls switch points every address at this machine, where the analytics stand-in
    /// listens. The public address is a placeholder: the real server's address is not part of
    /// this code.
    /// </summary>
    public static class UrlHelper
    {
        public const int LocalPort = 8085;

        private static string Server => ApplicationHelper.Startup.IsLocalUrls
            ? $"http://localhost:{LocalPort}/"
            : "https://analytics.example.com/";

        public static class Urls
        {
            public static class Analytics
            {
                public static string StatisticsEvents => Server + "statistics";
                public static string HardwareEvents => Server + "hardware";
                public static string InstallerEvents => Server + "installer";
                public static string EmailEvent => Server + "email";
            }
        }
    }
}
