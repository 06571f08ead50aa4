/*
 * Two CEF handlers. The first watches navigations for a URL and records a value from its query
 * string. The second saves downloads under the Downloads folder and opens each one when it
 * completes, keeping the target path in a field between callbacks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using CefSharp;
using Fenberia.Controls.Helpers;
using ElneRex;
using Microsoft.ApplicationInsights;
using ElneRex.CefHandlers;
using AldeNo;

namespace Core
{
    class TokenRequestHandler : CommonRequestHandler
    {
        private string _authnToken;
        private string _findTokenString = "cgi-bin/filter/family.cgi";

        public TokenRequestHandler()
        {
        }

        public string FindTokenString
        {
            get { return _findTokenString; }
            set { _findTokenString = value; }
        }

        public string AuthnToken
        {
            get { return _authnToken; }
            set { _authnToken = value; }
        }

        public override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            Log.Info(this, $"FindTokenRequestHandler.OnBeforeLoad('{browser.Identifier}', '{request.Url}')");

            // Both paths return false, so navigation always proceeds; a matching URL only has its
            // token recorded.
            if (!request.Url.Contains(FindTokenString))
            {
                return false;
            }

            // Removes the "?" and splits on "&", then keeps the value of the first pair that has
            // exactly one "=" and whose name equals FindTokenString. For "x=1&y", the pair y is
            // skipped because it has no value. If no pair qualifies, AuthnToken becomes null and
            // the earlier token is lost.
            string query = new Uri(request.Url).Query.Replace("?", "");
            string[] pairs = query.Split('&');

            AuthnToken = pairs.Select(p => new { name = p, pairs = p.Split('=') }).Where(p => p.pairs.Length == 2 && string.Equals(p.pairs.First(), FindTokenString)).Select(p=>p.pairs.Last()).FirstOrDefault();

            return false;
        }
    }

    class FileDownloadHandler : IDownloadHandler
    {
        private bool _enabled;
        private string _path;

        public FileDownloadHandler()
        {
        }

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            _enabled = true;
            var knownFolder = KnownFolders.GetPath(KnownFolder.Downloads);
            _path = Path.Combine(knownFolder, downloadItem.SuggestedFileName);
            // True shows the save dialog with the Downloads path filled in.
            callback.Continue(_path, true);
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            if (downloadItem.IsComplete) // Download complete
            {
                try
                {
                    // Opens the finished file with the program associated with it.
                    Process.Start(_path);
                }
                catch (Win32Exception ex)
                {
                    Log.Error(this, ex);
                    Log.Error(this, $"Exception starting process for file: {_path}");
                }
                catch (Exception ex)
                {
                    Log.Error(this, ex);
                }
                // The state is cleared after completion, whether or not the file opened.
                _enabled = false;
                _path = string.Empty;
                return;
            }

            if (downloadItem.IsCancelled)
            {
                _enabled = false;
                _path = string.Empty;
                return;
            }

            // An update that has the flag set but no stored path cancels the download.
            if (_enabled)
            {
                if (string.IsNullOrEmpty(_path))
                {
                    callback.Cancel();
                }
            }
        }
    }
}
