/*
 * Decides, for each navigation in the launcher's main browser, whether CEF loads the page, the
 * launcher handles it, or it is cancelled. Launcher-protocol urls in the main frame are opened
 * outside the browser through LauncherHelpers.LaunchUrl. A game launch that needs an update raises
 * LauncherProtocolCalled instead. Other top-level navigations are passed to the
 * NavigationWebBrowser, which either navigates or moves its history index according to its
 * NavigationCommand. Exceptions are logged and reported together with the app settings, and the
 * navigation is then cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CefSharp;
using Fenberia.Data;
using ElneRex;
using ElneRex.CefHandlers;
using ElneRex.Controls;
using ElneRex.Models;
using AldeNo;

namespace Core
{
    class NavigationRequestHandler : CommonRequestHandler
    {
        public event EventHandler<string> LauncherProtocolCalled;

        /// <summary>
        /// Only these two transitions push a back-stack entry; reloads, typed urls and other
        /// transition types don't.
        /// </summary>
        private readonly List<TransitionType> _validNavigationTransitionTypes
            = new List<TransitionType>
            {
                TransitionType.LinkClicked,
                TransitionType.FormSubmit,
            };
        private readonly NavigationWebBrowser _navigationWebBrowser;

        public NavigationRequestHandler(NavigationWebBrowser navigationWebBrowser)
        {
            _navigationWebBrowser = navigationWebBrowser;
        }

        private void OnLauncherProtocolCalled(string e) => LauncherProtocolCalled?.Invoke(this, e);

        public override bool OnBeforeBrowse(IWebBrowser browserControl, CefSharp.IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            try
            {
                // If the base handler already cancels the request, the request stays cancelled.
                if (base.OnBeforeBrowse(browserControl, browser, frame, request, userGesture, isRedirect) == true) return true;

                // Popups load without any of the checks below.
                if (browser.IsPopup == true) return false;

                if (request.ResourceType == ResourceType.MainFrame)
                {
                    if (CefHelpers.IsLauncherProtocolUrl(request.Url))
                    {
                        // The create-user success url is cancelled without being launched.
                        if (CefHelpers.IsCreateUserSuccessUrl(request.Url))
                            return true;

                        string oUrl;
                        // An external link, or a launcher href with no url to extract, is launched
                        // with its full url; otherwise the extracted url is used.
                        if (CefHelpers.IsExternalLink(request.Url) ||
                            !CefHelpers.TryExtractUrlFromLauncherHref(request.Url, out oUrl))
                        {
                            oUrl = request.Url;
                        }

                        LauncherHelpers.LaunchUrl(oUrl);
                        return true;
                    }
                }

                // Redirects, poster urls and subresource or subframe loads go ahead without the
                // history bookkeeping below.
                if (isRedirect == true ||
                    request.Url.Contains("news/poster") ||
                    request.ResourceType != ResourceType.MainFrame)
                    return false;

                if (!CefHelpers.IsExternalLink(request.Url))
                {
                    if (LauncherHelpers.IsGamelaunchRequestUrl(request.Url))
                    {
                        // The launch is cancelled here, and the raw request url is passed to the
                        // event's subscribers.
                        if (OpenBetaSpecialHelpers.IsGameUpdateRequired())
                        {
                            OnLauncherProtocolCalled(request.Url);
                            return true;
                        }
                    }
                }

                // This runs for every remaining main-frame navigation, including one CEF then
                // loads, so the NavigationWebBrowser's history and tabs stay in step with it.
                RedirectBrowserNavigationIfRequired(request, browser);
                // A page opened in place loads in this browser; one opened outside is cancelled here.
                return CefHelpers.IsExternalLink(request.Url);
            }
            catch (Exception ex)
            {
                Log.Default.Error(ex);
                LogHelper.ReportIssue(ElneRex.Models.Generic.IssueReportType.RequestHandler_Exception, ex, null, SettingsStore.Values);
            }
            // This is reached only after an exception, and it cancels the navigation.
            return true;
        }

        private void RedirectBrowserNavigationIfRequired(IRequest request, CefSharp.IBrowser browser)
        {
            if (_validNavigationTransitionTypes.Any(d => d == request.TransitionType))
            {
                _navigationWebBrowser.InvokeGoBackStackAddedEvent();
            }

            var isExternalLink = CefHelpers.IsExternalLink(request.Url);
            if (isExternalLink)
            {
                // An external link is reduced to its inner url and opened as a popup through
                // NavigateOrOpenNewTab.
                var innerUrl = CefHelpers.ExtractInnerUrl(request.Url);
                _NavigateOrTargetBlank(innerUrl, isExternalLink);
                return;
            }

            _NavigateOrTargetBlank(request.Url, false);
        }

        private void _NavigateOrTargetBlank(string requestUrl, bool isPopup = false)
        {
            // For Back or Forward only the history index moves and requestUrl is not used; any
            // other command value does nothing here.
            switch (_navigationWebBrowser.NavigationCommand)
            {
                case NavigationCommands.Navigation:
                    _navigationWebBrowser.NavigateOrOpenNewTab(requestUrl, isPopup);
                    break;
                case NavigationCommands.Back:
                    _navigationWebBrowser.DecrementHistoryCurrentIndex();
                    break;
                case NavigationCommands.Forward:
                    _navigationWebBrowser.IncrementHistoryCurrentIndex();
                    break;
            }
            // The command is reset after every navigation, so a Back or Forward applies to one
            // request only.
            _navigationWebBrowser.NavigationCommand = NavigationCommands.Navigation;
        }

        /// <summary>
        /// Reports a fault of the handler to the launcher's telemetry, with its kind and the settings in use.
        /// </summary>
        private static class LogHelper
        {
            public static void ReportIssue(ElneRex.Models.Generic.IssueReportType type, Exception ex, string message, IDictionary<string, string> settings)
            {
                // Copying the settings lets IssueType and Message be added without changing the
                // source; a setting with either name is overwritten in the copy.
                var properties = new Dictionary<string, string>(settings);
                properties["IssueType"] = type.ToString();
                if (message != null)
                {
                    properties["Message"] = message;
                }
                Fenberia.Infrastructure.AppInsights.TrackException(ex, properties);
            }
        }

        /// <summary>
        /// The launcher's application settings as name/value pairs.
        /// </summary>
        private static class SettingsStore
        {
            public static IDictionary<string, string> Values
            {
                // A new dictionary is built from every appSettings key on each read.
                get { return System.Configuration.ConfigurationManager.AppSettings.AllKeys.ToDictionary(k => k, k => System.Configuration.ConfigurationManager.AppSettings[k]); }
            }
        }
    }
}
