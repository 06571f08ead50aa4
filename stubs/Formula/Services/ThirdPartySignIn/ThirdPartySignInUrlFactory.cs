// Stand-in for the platform client library: the signed-on address of a page, built with the stand-in platform's
// current session.
using System;
using System.Threading.Tasks;
using NP.Sdk;

namespace Formula.Services.ThirdPartySignIn
{
    public static class ThirdPartySignInUrlFactory
    {
        /// <summary>The address with the current session's sign-on token; unchanged when no session is signed in.</summary>
        public static Task<string> GetGgsIndexUrl(string url, bool withSso)
        {
            var s = StandInPlatform.CurrentSession;
            if (!withSso || string.IsNullOrEmpty(url) || s == null || !s.IsSignedIn)
                return Task.FromResult(url);
            return Task.FromResult(url + (url.Contains("?") ? "&" : "?") + "ssoToken=" + Uri.EscapeDataString(s.SsoToken));
        }
    }
}
