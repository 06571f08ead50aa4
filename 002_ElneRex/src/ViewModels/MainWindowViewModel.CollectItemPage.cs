/*
 * Loads a page with an access token into the embedded browser, sized to the active window. The
 * method returns without loading if the address is null, the region is NCS, HandleProfileAsync
 * rejects the fetched user profile, or the browser has no lifespan handler. Otherwise it sets the
 * popup handler's rectangle from the active window's bounds, then makes up to ten load attempts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using Fenberia.Infrastructure;
using AldeNo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Fenberia;
using Fenberia.Data;


using RestSharp;
using CefSharp;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using MessageBox = System.Windows.MessageBox;
using Timer = System.Timers.Timer;
using GalaSoft.MvvmLight.Ioc;
using GameUpdateService;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Formula.Services;
using ElneRex.Services;
using Core;

namespace ElneRex.ViewModels {
    /// <summary>
    /// MainWindowViewModel
    /// </summary>
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        private async Task UpdateNcCollectItemAsync(Uri address, string accessToken)
        {
            if (address == null)
                return;

            if (LauncherServiceLocatorReader.Invoke().GetServiceRegion().Equals(ServiceRegions.NCS))
                return;

            var getUserProfileResult = await LauncherServiceLocatorReader.Invoke()
                .GetUserProfileAsync();
            // Stops here when HandleProfileAsync returns false for the fetched profile.
            if (!await HandleProfileAsync(getUserProfileResult))
                return;

            // If no window is active, FirstOrDefault passes null to CommonHelper.GetRects.
            var overlayRect = ElneRex.Helpers.CommonHelper.GetRects(Application.Current.Windows.OfType<Window>()
                .FirstOrDefault(window => window.IsActive));

            if (WebBrowser.LifeSpanHandler == null)
                return;

            // Any lifespan handler other than a PopupHandler makes this cast throw.
            var popupHandler = (PopupHandler)WebBrowser.LifeSpanHandler;
            // Each bound is rounded to a whole pixel, so an X of 10.6 becomes 11.
            popupHandler.WindowRect = new CefSharp.Structs.Rect(
                Convert.ToInt32(Math.Round(overlayRect.Item1.X)),
                Convert.ToInt32(Math.Round(overlayRect.Item1.Y)),
                Convert.ToInt32(Math.Round(overlayRect.Item2.Width)),
                Convert.ToInt32(Math.Round(overlayRect.Item2.Height)));
            // The token goes into the query string unescaped.
            var url = string.Format("{0}?token={1}", address, accessToken);

            var retryCnt = 10;
            // Only a throwing Load repeats the loop. Since retryCnt stays 10, the 300 ms delay
            // runs before every attempt, the first included.
            for (var i = 0; i < retryCnt; i++)
            {
                try
                {
                    if (retryCnt > 1)
                        await Task.Delay(300);

                    WebBrowser.Load(url);
                    break;
                }
                catch (Exception ex)
                {
                    // After ten failures the method returns with the page not loaded.
                    Logger.Instance.Error(ex);
                }
            }
        }
    }
}
