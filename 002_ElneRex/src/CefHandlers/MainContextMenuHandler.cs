/*
 * Removes every item from each context menu before it is shown and leaves the other context-menu
 * steps to the default CefSharp behaviour, so right-clicking offers no entries.
 */
namespace ElneRex.CefHandlers
{
    using CefSharp;

    public class MainContextMenuHandler : IContextMenuHandler
    {
        #region Public Methods and Operators

        public void OnBeforeContextMenu(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame,
            IContextMenuParams parameters,
            IMenuModel model)
        {
            // Clearing the model is the whole effect of this handler: the default menu is later
            // built from this now-empty model.
            var x = model.Clear();
        }

        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId,
            CefEventFlags eventFlags)
        {
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
        }

        public bool RunContextMenu(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame,
            IContextMenuParams parameters,
            IMenuModel model,
            IRunContextMenuCallback callback)
        {
            // Returning false keeps the default menu display, which now only has the model emptied
            // in OnBeforeContextMenu to work with.
            return false;
        }

        #endregion
    }
}
