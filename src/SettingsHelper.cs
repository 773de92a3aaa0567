/*
 * Joins values with the separator; an empty sequence gives an empty string.
 */
using System.Collections.Generic;

namespace Installer.Helpers
{
    public static class SettingsHelper
    {
        public static string Aggregate(IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
