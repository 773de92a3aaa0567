/*
 * One shared instance giving a fixed en-US default culture and the thread's current UI culture.
 */
using System.Globalization;

namespace Localizer
{
    public class Translator
    {
        public static Translator Instance { get; } = new Translator();

        public CultureInfo DefaultCulture { get; } = new CultureInfo("en-US");

        public CultureInfo GetCurrentCulture()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
