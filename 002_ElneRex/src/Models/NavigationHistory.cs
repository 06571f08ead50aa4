/*
 * Keeps an ordered list of visited addresses that callers index by position, stepping forward and
 * back from a current index they hold themselves. Lookups by text match any address containing the
 * given text and take the most recent match. Out-of-range position requests return null rather
 * than throwing.
 */
namespace ElneRex.Models
{
    using System.Collections.Generic;
    using System.Linq;

    public class NavigationHistory : INavigationHistory
    {
        private readonly List<NavigationUrl> _history = new List<NavigationUrl>();

        public int Count
        {
            get
            {
                return _history.Count;
            }
        }

        public NavigationUrl GetNextUrl(int index)
        {
            var historyCount = _history.Count;

            // Null when index is at or past the last entry; with Count 3, index 1 gives entry 2
            // and index 2 gives null.
            return historyCount > index + 1 ? _history[index + 1] : null;
        }

        public NavigationUrl GetPreviousUrl(int index)
        {
            var historyCount = _history.Count;

            // Needs at least two entries and index of 1 or more, so index 0 always gives null.
            return historyCount > 1 ? index - 1 >= 0 ? _history[index - 1] : null : null;
        }

        public NavigationUrl GetNavigationUrlAt(int index)
        {
            if (_history.Count > 0 &&
                index >= 0 &&
                _history.Count > index)
            {
                return _history[index];
            }

            return null;
        }

        public void Add(NavigationUrl navigationUrl)
        {
            _history.Add(navigationUrl);
        }

        public void RemoveRange(int index, int count)
        {
            // Skips silently when fewer than count entries remain from index; with Count 5, index
            // 3 and count 3 nothing is removed.
            if (_history.Count - index >= count)
            {
                _history.RemoveRange(index, count);
            }
        }

        public void Clear()
        {
            _history.Clear();
        }

        public void Remove(string url)
        {
            // Substring match, so "cart" hits any address containing it; only the latest such
            // entry is removed, earlier ones stay.
            var urlToRemove = _history.LastOrDefault(d => d.Url.Contains(url));

            if (urlToRemove != null)
            {
                _history.Remove(urlToRemove);
            }
        }

        public bool Exists(string url)
        {
            if (_history.Exists(d => d.Url.Contains(url)))
            {
                return true;
            }

            return false;
        }

        public NavigationUrl GetNavigationUrl(string url)
        {
            var navigationUrl = _history.LastOrDefault(d => d.Url.Contains(url));

            if(navigationUrl != null)
            {
                return navigationUrl;
            }

            return null;
        }

        public void ExtractOrderCompleteUrls()
        {
            // Matches are copied to a separate list first so removing from _history during the
            // loop does not break the enumeration.
            var navigationUrls = _history.Where(d => d.IsOrderCompleteUrl == true).ToList().GetEnumerator();

            while (navigationUrls.MoveNext())
            {
                var urlToRemove = navigationUrls.Current;
                var any = _history.Remove(urlToRemove);
            }
        }
    }
}
