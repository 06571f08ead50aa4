namespace Fenberia.Controls
{
    /// <summary>
    /// Confirm window with named positive/negative buttons, an additional message under its own
    /// title, and a link to an external page.
    /// </summary>
    public class ExtensionConfirmWindow : ConfirmWindow
    {
        public void SetPositiveButtonText(string text)
        {
            SetOk(text);
        }

        public void SetNegativeButtonText(string text)
        {
            SetCancel(text);
        }

        public void SetAdditionalMessageTitle(string title)
        {
            SetTitle(title);
        }

        public void SetAdditionalMessage(string message)
        {
            SetDetail(message);
        }

        public void SetExternalPopupUri(string uri)
        {
            SetHyperlink(uri, uri);
        }
    }
}
