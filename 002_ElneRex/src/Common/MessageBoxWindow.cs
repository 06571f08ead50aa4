using Fenberia.Controls;

namespace ElneRex.Common
{
    /// <summary>
    /// A modal message with one button, shown through the launcher's alert window.
    /// </summary>
    public static class MessageBoxWindow
    {
        public static bool? ShowDialog(string message, string okText = null)
        {
            var alert = new AlertWindow();
            alert.SetMessage(message);
            if (!string.IsNullOrEmpty(okText))
            {
                alert.SetOkText(okText);
            }
            return alert.ShowDialog();
        }
    }
}
