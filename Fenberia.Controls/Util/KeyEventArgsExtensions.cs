using System.Windows.Input;

namespace Fenberia.Controls.Util
{
    public static class KeyEventArgsExtensions
    {
        /// <summary>
        /// True for the Alt+F4 key press (Alt turns F4 into a system key).
        /// </summary>
        public static bool IsAltF4Pressed(this KeyEventArgs e)
        {
            return e.Key == Key.System && e.SystemKey == Key.F4;
        }
    }
}
