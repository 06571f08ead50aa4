/*
 * Applies request policy shared by the browsers. It cancels one kind of navigation, tags every
 * resource request with the launcher language and refuses connections with certificate errors; the
 * other callbacks keep the browser's default behaviour or do nothing. Every member is virtual, and
 * TokenRequestHandler overrides OnBeforeBrowse, so a subclass can replace one decision while
 * inheriting the rest.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using CefSharp;
using Core;
using Fenberia.Controls.Helpers;
using Microsoft.ApplicationInsights;
using AldeNo;

namespace ElneRex.CefHandlers
{
    public class CommonRequestHandler : IRequestHandler
    {
        public CommonRequestHandler()
        {

        }

        public virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture,
            bool isRedirect)
        {
            Uri url;
            // Relative or malformed URLs fail TryCreate and fall through to false, so their
            // navigation proceeds.
            if (Uri.TryCreate(request.Url, UriKind.Absolute, out url))
            {
                if (url.Host == "steamcommunity.com")
                {
                    // Returning true cancels the navigation. Both checks must pass: an https URL
                    // on the same host is not blocked, and neither is a steam URL on another host.
                    if (url.Scheme == "steam")
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public virtual bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl,
            WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        public virtual bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl,
            ISslInfo sslInfo, IRequestCallback callback)
        {
            // The error code, URL and SSL info are logged before the connection is refused.
            Logger.Instance.Error($"An error occured during secure connection establishment. ErrorCode: {errorCode}, Url: {requestUrl}, SSLInfo: {sslInfo}");
            // Continue(false) refuses the connection, and returning true tells CEF that the
            // callback has been used, so the load fails instead of proceeding.
            callback.Continue(false);
            return true;
        }

        public virtual void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        }

        public virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser,
            IFrame frame, IRequest request, IRequestCallback callback)
        {
            var headers = request.Headers;

            // When no launcher language is returned, the value falls back to NullTextHolder.Text,
            // so the header is present on every resource request.
            var language = Native.GetLauncherLanguage();
            headers["NCL-Language"] = language == null ? NullTextHolder.Text : language.Name;//Adds NCL-Language Header to resource requests

            // The edited header collection is assigned back to the request.
            request.Headers = headers;

            // Continue lets the request proceed at once rather than waiting on the callback.
            return CefReturnValue.Continue;
        }

        public virtual bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm,
            string scheme, IAuthCallback callback)
        {
            // False cancels authentication requests, so sites that ask for credentials get none.
            return false;
        }

        public virtual void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {

        }

        public virtual bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            // All cookies may be read and stored.
            return true;
        }

        public virtual bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, Cookie cookie)
        {
            return true;
        }

        public virtual bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            // False denies storage quota requests immediately.
            return false;
        }

        public virtual void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, ref string newUrl)
        {

        }

        /// <summary>
        /// False keeps URLs with unhandled protocols from being launched outside the browser.
        /// </summary>
        public virtual bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            return false;
        }

        public virtual void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public virtual bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return false;
        }

        public virtual void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }

        public virtual bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser,
            bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            return false;
        }

        public virtual void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }

        public virtual IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
            IResponse response)
        {
            // Null means that responses pass through without a filter.
            return null;
        }
    }
}
