using Localization.Resx;
using Xunit;

namespace Program.Tests.Localization
{
    public class ResourcesTests
    {
        [Fact]
        public void KeyLooksUpItsString()
        {
            Assert.Equal("About", Resources.About);
            Assert.False(string.IsNullOrEmpty(Resources.Agree));
        }
    }
}
