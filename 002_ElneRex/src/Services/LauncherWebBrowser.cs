/*
 * Opens web links after turning them into authorized URLs for the current sign-in. Most links are
 * handed to the launcher's in-app view through a CommonData message. Links flagged NoTokenIsOk,
 * and popup requests, are opened through OuterUri instead.
 */
namespace ElneRex.Services
{
    #region Using Directives

    using System;
    using System.Threading.Tasks;

    using Fenberia.Data;
    using Fenberia.Data.Models;
    using ElneRex.Common;


    #endregion

    public class LauncherWebBrowser : ILauncherWebBrowser
    {
        public async Task NavigateAsync(UriInfo info, string title = null)
        {
            if (info == null || string.IsNullOrEmpty(info.Url))
            {
                throw new ArgumentNullException(AppContext.Host.Language.Url_Empty);
            }
            var url = await OuterUri.GetAuthorizedUrl(AppContext.Host.Auth, info.Url, AppContext.AuthServerUrl);
            // When NoTokenIsOk is false, the authorized URL is routed in-app through a message;
            // otherwise it is opened directly.
            if (!info.NoTokenIsOk)
            {
                // A null title becomes an empty string, so the Title field and the HUD title entry
                // are both set.
                var waitMessage = title ?? string.Empty;
                var open = new CommonData { LaunchId = "LAUNCH", Tab = url, Title = waitMessage };
                open.Add(HUDDataHelper.Url, url);
                open.Add(HUDDataHelper.Title, waitMessage);
                MessagesHelper.Instance.Send<CommonData>(open);
            }
            else
            {
                await OuterUri.Open(url);
            }
        }

        public async Task OpenBrowser(UriInfo info, bool isPopup)
        {
            if (!isPopup)
            {
                await NavigateAsync(info, info?.Title);
                return;
            }
            // The popup path skips NavigateAsync's check for an empty link.
            await OuterUri.Open(await OuterUri.GetAuthorizedUrl(AppContext.Host.Auth, info.Url, AppContext.AuthServerUrl));
        }
    }
}
