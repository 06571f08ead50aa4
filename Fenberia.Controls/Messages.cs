namespace Fenberia.Controls
{
    /// <summary>
    /// Shows a message in an alert window, with an optional link.
    /// </summary>
    public static class Messages
    {
        public static bool? ShowMessage(string title, string message, string hyperlinkText, string hyperlinkUri)
        {
            return DialogHelper.ShowOwned(() =>
            {
                var alert = new AlertWindow { Title = title ?? string.Empty };
                alert.txtTitle.Text = title;
                alert.SetMessage(message);
                alert.SetHyperlinkText(hyperlinkText);
                alert.SetHyperlinkUri(hyperlinkUri);
                return alert;
            });
        }
    }
}
