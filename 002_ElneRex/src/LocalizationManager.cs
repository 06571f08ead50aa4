namespace ElneRex
{
    /// <summary>
    /// The launcher's texts read by name, in the language last chosen: 006's
    /// Localization.Resx.Resources through the shared text source (Core.LocalizedTextSourceReader), whose
    /// one-string call switches the culture the resources are read in. LanguageManager,
    /// Localization.Strings, Strings.Current, LanguageResource and clientResx name the same thing
    /// and point here.
    /// </summary>
    public static class LocalizationManager
    {
        public static dynamic Strings
        {
            get { return Core.LocalizedTextSourceReader.Invoke(); }
        }

        /// <summary>
        /// Code of the language the texts are read in ("ja", ...); the neutral texts when none
        /// was chosen.
        /// </summary>
        public static string LanguageCode
        {
            get { return Localization.Resx.Resources.Culture?.Name ?? string.Empty; }
        }

        /// <summary>
        /// The text of one resource name in the language last chosen; null when there is none.
        /// </summary>
        public static string GetString(string name)
        {
            return Localization.Resx.Resources.ResourceManager.GetString(name, Localization.Resx.Resources.Culture);
        }
    }
}
