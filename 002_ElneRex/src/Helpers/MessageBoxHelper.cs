using System.Windows;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Message boxes whose text is one of the launcher's texts, named by its resource key.
    /// </summary>
    public static class MessageBoxHelper
    {
        /// <summary>
        /// The key itself is shown when no text has that name; unless skipped, the title names the
        /// launcher.
        /// </summary>
        public static MessageBoxResult ShowMessageBoxFromResources(string key, bool skipTitlePrefix = true)
        {
            string text = LocalizationManager.GetString(key) ?? key;
            string title = skipTitlePrefix ? string.Empty : typeof(MessageBoxHelper).Assembly.GetName().Name;
            return MessageBox.Show(text, title);
        }
    }
}
