/*
 * Maps an application language to a locale string by switching on its LCID. The code starts from a
 * default, and a matching case overwrites it. Languages without a case keep the default.
 */
using Fenberia.Data.AppLanguages;

namespace ElneRex.NCStreamer
{
    public static class NCStreamerLocaleCodes
    {
        public static string FromAppLanguage(AppLanguage appLanguage)
        {
            // This is the default for any LCID that has no case below, so an unlisted language
            // returns "en".
            string locale = "en";

            // Only the LCID decides the result. Two LCIDs can share one branch, as both English
            // entries do.
            switch (appLanguage.GetLCID())
            {
                case LCID.ChineseTraditional:
                    locale = "";
                    break;
                case LCID.German:
                    locale = "";
                    break;
                case LCID.EnglishUnitedStates:
                case LCID.English:
                    locale = "";
                    break;
                case LCID.French:
                    locale = "";
                    break;
                case LCID.Italian:
                    locale = "";
                    break;
                case LCID.Japanese:
                    locale = "";
                    break;
                case LCID.Korean:
                    // Korean gets "en" explicitly, which is the same string as the default.
                    locale = "en";
                    break;
                case LCID.Portuguese:
                    locale = "";
                    break;
                case LCID.Russian:
                    locale = "";
                    break;
                case LCID.Thai:
                    locale = "";
                    break;
            }

            return locale;
        }
    }
}
