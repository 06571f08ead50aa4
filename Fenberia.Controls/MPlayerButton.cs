using System.Windows.Controls;

namespace Fenberia.Controls
{
    /// <summary>
    /// The main window's MPlayer button.
    /// </summary>
    public class MPlayerButton : Button
    {
    }
}
