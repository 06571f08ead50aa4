using System.Configuration;
using System.Threading.Tasks;
using CommonServiceLocator;
using ElneRex.CefHandlers;
using ElneRex.ViewModels;

namespace ElneRex.Services
{
    /// <summary>
    /// The launcher's host as the web browser service reads it: its texts, its signed-in
    /// session and the sign-on server (the AuthServerUrl setting).
    /// </summary>
    internal static class AppContext
    {
        public static LauncherHost Host { get; } = new LauncherHost();

        public static string AuthServerUrl => ConfigurationManager.AppSettings["AuthServerUrl"] ?? string.Empty;
    }

    internal class LauncherHost
    {
        public dynamic Language => LocalizationManager.Strings;

        public ILauncherServiceProvider Auth => ServiceLocator.Current.GetInstance<ILauncherServiceProvider>();
    }

    /// <summary>
    /// Addresses opened outside the launcher's own views.
    /// </summary>
    internal static class OuterUri
    {
        /// <summary>
        /// The address signed on for the session when it is one of the sign-on server's pages
        /// (or no server is set); any other address as it is.
        /// </summary>
        public static async Task<string> GetAuthorizedUrl(ILauncherServiceProvider auth, string url, string authServerUrl)
        {
            if (auth is LauncherServiceLocator locator && (authServerUrl.Length == 0 || url.StartsWith(authServerUrl)))
            {
                return await locator.TryMakeSSOUrlAsync(url) ?? url;
            }
            return url;
        }

        public static Task Open(string url)
        {
            LauncherHelpers.LaunchUrl(url);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Keys of the message that asks the launcher's view to open a page.
    /// </summary>
    internal static class HUDDataHelper
    {
        public const string Url = "Url";

        public const string Title = "Title";
    }
}
