using System.Windows.Controls;

namespace Fenberia.Controls
{
    /// <summary>
    /// The main window's on-air (streaming) button.
    /// </summary>
    public class OnAirButton : Button
    {
    }
}
