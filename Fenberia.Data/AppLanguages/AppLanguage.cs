namespace Fenberia.Data.AppLanguages
{
    public class AppLanguage
    {
        /// <summary>
        /// Locale code such as "ko" or "en-US"; language packs are keyed by it.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Windows locale id, handed to installers.
        /// </summary>
        public int LCID { get; set; }

        public override string ToString() => Code;
    }
}
