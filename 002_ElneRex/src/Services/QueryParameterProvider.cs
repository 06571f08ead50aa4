using System.Configuration;
using System.Threading.Tasks;
using CommonServiceLocator;
using ElneRex.ViewModels;

namespace ElneRex.Services
{
    /// <summary>
    /// The sign-on addresses of the main browser: the platform's common SSO login page and an
    /// address carrying the signed-in session's SSO parameters.
    /// </summary>
    public static class QueryParameterProvider
    {
        /// <summary>The SsoCommonLoginUrl setting; empty when unset.</summary>
        public static string SsoCommonLoginUrl => ConfigurationManager.AppSettings["SsoCommonLoginUrl"] ?? string.Empty;

        /// <summary>The address made into the session's SSO address by the launcher's service provider.</summary>
        public static Task<string> Built(string url, bool forced)
        {
            return ServiceLocator.Current.GetInstance<ILauncherServiceProvider>() is LauncherServiceLocator locator
                ? locator.TryMakeSSOUrlAsync(url, forced)
                : Task.FromResult(url);
        }
    }
}
