using System.Globalization;
using System.Linq;
using ElneRex;
using Fenberia.Data.AppLanguages;
using Localization.Resx;
using Xunit;

namespace Program.Tests.ElneRex
{
    public class LauncherLanguageTests
    {
        [Fact]
        public void ChoosingALauncherLanguageSwitchesTheCultureTheTextsAreReadIn()
        {
            CultureInfo before = Resources.Culture;
            try
            {
                // What the setting window's save hands the text source: the chosen language's
                // two-letter name, the same name AppSettings.Locale stores and matches on.
                AppLanguage chosen = AppLanguage.Languages.First(l => l.GetLCID() == LCID.Japanese);
                LocalizationManager.Strings.ChangeLanguage(chosen.TwoLetterISOLanguageName);

                Assert.Equal("ja", LocalizationManager.LanguageCode);
                Assert.Equal("ja", Resources.Culture.Name);
                // Only the neutral texts ship, so a chosen language reads them by name as its fallback.
                Assert.Equal(Resources.About, (string)LocalizationManager.Strings.About);
                Assert.Equal(Resources.About, LocalizationManager.GetString("About"));
                Assert.Null(LocalizationManager.GetString("NoSuchText"));
                // AppSettings.Locale stores ToString() and reads back by TwoLetterISOLanguageName:
                // every launcher language must survive that round trip.
                Assert.All(AppLanguage.Languages, l => Assert.Same(l, AppLanguage.Languages.FirstOrDefault(d => d.TwoLetterISOLanguageName == l.ToString())));
                // The fallback (first) language is the one the neutral texts are written in.
                Assert.Equal("en", AppLanguage.Languages.First().TwoLetterISOLanguageName);
            }
            finally
            {
                Resources.Culture = before;
            }
        }
    }
}
