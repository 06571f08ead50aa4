using System.Windows.Input;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Keys the main window reacts to.
    /// </summary>
    public static class KeyboardHelper
    {
        /// <summary>The Print Screen key, also when pressed with Alt (then WPF reports it as SystemKey).</summary>
        public static bool IsScreenCaptureKey(KeyEventArgs e)
        {
            return (e.Key == Key.System ? e.SystemKey : e.Key) == Key.Snapshot;
        }
    }
}
