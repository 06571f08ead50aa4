using System.Collections.Generic;

namespace Fenberia.Data.AppLanguages
{
    public class AppLanguage
    {
        /// <summary>
        /// The languages the launcher itself can be shown in; the first is the fallback when the
        /// saved one is unknown (the neutral texts are English).
        /// </summary>
        public static readonly IReadOnlyList<AppLanguage> Languages = new List<AppLanguage>
        {
            new AppLanguage { Code = "en", LCID = (int)AppLanguages.LCID.English },
            new AppLanguage { Code = "ko", LCID = (int)AppLanguages.LCID.Korean },
            new AppLanguage { Code = "ja", LCID = (int)AppLanguages.LCID.Japanese },
            new AppLanguage { Code = "zh", LCID = (int)AppLanguages.LCID.ChineseTraditional },
            new AppLanguage { Code = "de", LCID = (int)AppLanguages.LCID.German },
            new AppLanguage { Code = "fr", LCID = (int)AppLanguages.LCID.French },
            new AppLanguage { Code = "it", LCID = (int)AppLanguages.LCID.Italian },
            new AppLanguage { Code = "pt", LCID = (int)AppLanguages.LCID.Portuguese },
            new AppLanguage { Code = "ru", LCID = (int)AppLanguages.LCID.Russian },
            new AppLanguage { Code = "th", LCID = (int)AppLanguages.LCID.Thai },
        };

        /// <summary>
        /// Locale code such as "ko" or "en-US"; language packs are keyed by it.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Windows locale id, handed to installers.
        /// </summary>
        public int LCID { get; set; }

        /// <summary>
        /// The language part of Code ("zh" of "zh-TW"): the name the launcher's language setting
        /// is saved under and the culture its texts are read in.
        /// </summary>
        public string TwoLetterISOLanguageName
        {
            get { return Code?.Split('-')[0]; }
        }

        /// <summary>
        /// Locale code of the game's voice pack when it differs from Code; empty otherwise.
        /// </summary>
        public string CustomSoundLanguageCode { get; set; }

        public AppLanguages.LCID GetLCID() => (AppLanguages.LCID)LCID;

        public override string ToString() => Code;
    }
}
