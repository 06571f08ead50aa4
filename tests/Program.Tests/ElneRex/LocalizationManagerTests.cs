using System.Globalization;
using ElneRex;
using Localization.Resx;
using Xunit;

namespace Program.Tests.ElneRex
{
    public class LocalizationManagerTests
    {
        [Fact]
        public void TextsAreReadByNameInTheChosenLanguage()
        {
            CultureInfo before = Resources.Culture;
            try
            {
                LocalizationManager.Strings.ChangeLanguage("ja");

                Assert.Equal("ja", Resources.Culture.Name);
                // Only the neutral texts ship, so a chosen language reads them as its fallback.
                Assert.Equal(Resources.About, (string)LocalizationManager.Strings.About);
                Assert.Equal(Resources.About, LocalizationManager.GetString("About"));
                Assert.Null(LocalizationManager.GetString("NoSuchText"));
            }
            finally
            {
                Resources.Culture = before;
            }
        }
    }
}
