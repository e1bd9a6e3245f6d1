// Stand-in for Mgl's I18n (the Unity localisation plugin): only the current locale, set with
// SetLocale. The game's own MyI18n reads the messages file for it.
namespace Mgl
{
    public class I18n
    {
        public static string JA = "ja";

        private static string locale = "en";

        public static void SetLocale(string newLocale)
        {
            locale = newLocale;
        }

        public static string GetLocale()
        {
            return locale;
        }
    }
}
