/*
 * Gathers machine facts as strings for analytics: a hashed id, OS version, memory, screen sizes
 * and WMI-reported model, processors and video adapters, joining multiple values through
 * SettingsHelper.Aggregate.
 */
using Microsoft.VisualBasic.Devices;
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Installer.Helpers
{
    /// <summary>
    /// Describes this machine for analytics. Values that WMI cannot give (as under Mono) are empty.
    /// </summary>
    public static class HardwareHelper
    {
        /// <summary>
        /// Hashes the machine name followed by every network interface's physical address text with
        /// no separator; machine PC with addresses AABB and CCDD hashes PCAABBCCDD.
        /// </summary>
        public static string GetUserHID()
        {
            var addresses = NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString());
            return CryptHelper.GetMd5Hash(Environment.MachineName + SettingsHelper.Aggregate(addresses, ""));
        }

        public static string GetWindowsVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        public static string GetRam()
        {
            // Total physical memory in bytes, as a decimal string.
            return new ComputerInfo().TotalPhysicalMemory.ToString();
        }

        public static string GetCurrentResolution()
        {
            return GetResolution(Screen.PrimaryScreen);
        }

        public static string GetAllResolutions()
        {
            // One WIDTHxHEIGHT entry per screen, joined with a comma and space, e.g. 1920x1080,
            // 1280x1024.
            return SettingsHelper.Aggregate(Screen.AllScreens.Select(GetResolution), ", ");
        }

        public static string GetDeviceModel()
        {
            return GetWmiValues("Win32_ComputerSystem", "Model");
        }

        public static string GetProcessorsNames()
        {
            return GetWmiValues("Win32_Processor", "Name");
        }

        public static string GetVideos()
        {
            return GetWmiValues("Win32_VideoController", "Name");
        }

        private static string GetResolution(Screen screen)
        {
            return $"{screen.Bounds.Width}x{screen.Bounds.Height}";
        }

        private static string GetWmiValues(string className, string propertyName)
        {
            try
            {
                // Only the one property is selected; a null value becomes an empty entry in the
                // join, so two processors A and one with no name give "A, ".
                using (var searcher = new ManagementObjectSearcher($"SELECT {propertyName} FROM {className}"))
                using (var results = searcher.Get())
                    return SettingsHelper.Aggregate(results.Cast<ManagementBaseObject>().Select(o => o[propertyName]?.ToString()), ", ");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
