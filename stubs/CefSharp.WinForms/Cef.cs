// Stand-in for CefSharp (not served on NuGet): process-wide settings, registered schemes and the
// global cookie store. Pages are fetched over HTTP without rendering; cookies the servers set are
// kept here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly Dictionary<string, ISchemeHandlerFactory> schemes = new Dictionary<string, ISchemeHandlerFactory>(StringComparer.OrdinalIgnoreCase);
        private static readonly CookieManager cookieManager = new CookieManager();
        private static readonly Lazy<HttpClient> client = new Lazy<HttpClient>(() => new HttpClient(new HttpClientHandler { CookieContainer = cookieManager.Container }) { Timeout = TimeSpan.FromSeconds(30) });

        public static bool IsInitialized { get; private set; }

        /// <summary>Version of this stand-in; there is no Chromium behind it.</summary>
        public static string ChromiumVersion => typeof(Cef).Assembly.GetName().Version.ToString();

        internal static string UserAgent { get; private set; }

        internal static HttpClient Client => client.Value;

        /// <summary>Takes the user agent and the custom schemes; can be called once per process.</summary>
        public static bool Initialize(CefSettings settings, bool performDependencyCheck = true, IBrowserProcessHandler browserProcessHandler = null)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("Cef can only be initialized once per process.");
            }

            UserAgent = settings.UserAgent;
            foreach (var scheme in settings.CefCustomSchemes)
            {
                schemes[scheme.SchemeName] = scheme.SchemeHandlerFactory;
            }

            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return cookieManager;
        }

        internal static ISchemeHandlerFactory GetSchemeHandlerFactory(string scheme)
        {
            return scheme != null && schemes.TryGetValue(scheme, out var factory) ? factory : null;
        }
    }

    public class CefSettings
    {
        public string CachePath { get; set; }

        public string UserAgent { get; set; }

        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();

        public IList<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }

        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public interface ICookieManager
    {
        /// <summary>Empty url and name delete every cookie; a url limits it to that site's cookies.</summary>
        bool DeleteCookies(string url = null, string name = null, IDeleteCookiesCallback callback = null);

        Task<int> DeleteCookiesAsync(string url = null, string name = null);

        Task<List<Cookie>> VisitAllCookiesAsync();
    }

    internal sealed class CookieManager : ICookieManager
    {
        internal CookieContainer Container { get; } = new CookieContainer();

        public bool DeleteCookies(string url = null, string name = null, IDeleteCookiesCallback callback = null)
        {
            var host = string.IsNullOrEmpty(url) ? null : new Uri(url).Host;
            var deleted = 0;
            foreach (System.Net.Cookie cookie in Container.GetAllCookies())
            {
                if (cookie.Expired || (!string.IsNullOrEmpty(name) && cookie.Name != name)
                    || (host != null && !host.EndsWith(cookie.Domain.TrimStart('.'), StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                cookie.Expired = true;
                deleted++;
            }

            callback?.OnComplete(deleted);
            return true;
        }

        public Task<int> DeleteCookiesAsync(string url = null, string name = null)
        {
            var source = new TaskCompletionSource<int>();
            DeleteCookies(url, name, new DeleteCallback(source));
            return source.Task;
        }

        public Task<List<Cookie>> VisitAllCookiesAsync()
        {
            return Task.FromResult(Container.GetAllCookies().Where(c => !c.Expired).Select(c => new Cookie
            {
                Name = c.Name,
                Value = c.Value,
                Domain = c.Domain
            }).ToList());
        }

        private sealed class DeleteCallback : IDeleteCookiesCallback
        {
            private readonly TaskCompletionSource<int> source;

            public DeleteCallback(TaskCompletionSource<int> source)
            {
                this.source = source;
            }

            public void OnComplete(int numDeleted)
            {
                source.TrySetResult(numDeleted);
            }
        }
    }

    public static class WebBrowserExtensions
    {
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            browser.GetBrowser().MainFrame.ExecuteJavaScriptAsync(script);
        }

        /// <summary>Loads the markup as a data address.</summary>
        public static void LoadHtml(this IWebBrowser browser, string html)
        {
            browser.Load("data:text/html;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(html ?? string.Empty)));
        }
    }
}
