using ElneRex.Models;
using Xunit;

namespace Program.Tests.ElneRex
{
    public class NavigationHistoryTests
    {
        private static NavigationHistory Visit(params string[] urls)
        {
            var history = new NavigationHistory();
            foreach (var url in urls) history.Add(new NavigationUrl(url, false));
            return history;
        }

        [Fact]
        public void GoesBackAndForwardFromTheCurrentPosition()
        {
            var history = Visit("https://a.test/home", "https://a.test/news", "https://a.test/shop");

            Assert.Equal("https://a.test/news", history.GetPreviousUrl(2).Url);
            Assert.Equal("https://a.test/home", history.GetPreviousUrl(1).Url);
            Assert.Equal("https://a.test/shop", history.GetNextUrl(1).Url);
            Assert.Null(history.GetPreviousUrl(0));
            Assert.Null(history.GetNextUrl(2));
        }

        [Fact]
        public void ForwardEntriesAreDroppedOnlyWhenEnoughRemain()
        {
            var history = Visit("https://a.test/1", "https://a.test/2", "https://a.test/3");

            history.RemoveRange(1, 5);
            Assert.Equal(3, history.Count);

            history.RemoveRange(1, 2);
            Assert.Equal(1, history.Count);
            Assert.Null(history.GetNextUrl(0));
        }

        [Fact]
        public void OrderConfirmationPagesLeaveTheHistory()
        {
            var history = Visit("https://a.test/shop", "https://a.test/order/done", "https://a.test/home");
            history.GetNavigationUrl("/order/done").IsOrderCompleteUrl = true;

            history.ExtractOrderCompleteUrls();

            Assert.False(history.Exists("/order/done"));
            Assert.Equal("https://a.test/shop", history.GetPreviousUrl(1).Url);
        }
    }
}
