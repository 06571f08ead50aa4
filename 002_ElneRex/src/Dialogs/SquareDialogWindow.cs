using System.Windows;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// Dialog window without a frame, for views marked [DisplayName("square")].
    /// </summary>
    public class SquareDialogWindow : DialogWindow
    {
        public SquareDialogWindow()
        {
            WindowStyle = WindowStyle.None;
        }
    }
}
