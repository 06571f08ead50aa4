/*
 * Index-based navigation history: callers pass their current index to step to the next or previous
 * entry, and entries can be added, removed, cleared or looked up by index or URL string.
 */
namespace ElneRex.Models
{
	public interface INavigationHistory
	{
		int Count { get; }

		NavigationUrl GetNextUrl(int currentIndex);

		NavigationUrl GetPreviousUrl(int currentIndex);

		NavigationUrl GetNavigationUrlAt(int index);

		void Add(NavigationUrl navigationUrl);

		void RemoveRange(int index, int count);

		void Clear();

		void Remove(string url);

		bool Exists(string url);

		NavigationUrl GetNavigationUrl(string url);

		void ExtractOrderCompleteUrls();
	}
}
