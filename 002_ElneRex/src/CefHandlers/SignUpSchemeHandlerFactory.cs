/*
 * Watches requests on a custom scheme for the sign-up callback address and reports the outcome
 * through the messenger as a sign-up result message. Any other address on the scheme is ignored.
 * The callback's query string is parsed, and an error parameter takes precedence over a result
 * parameter.
 */
using System;
using System.Web;
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using ElneRex.Messaging;

namespace ElneRex.CefHandlers
{
    public class SignUpSchemeHandlerFactory : ISchemeHandlerFactory
    {
        private static string _redirectUri;
        private static string _redirectAccessToken;

        private IMessenger _messenger;
        public static string CustomScheme;
        public static string SignUpReturnUri;

        public SignUpSchemeHandlerFactory(IMessenger messenger)
        {
            _messenger = messenger;
        }

        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            // The prefix match ignores case, so both the scheme and the callback path may arrive
            // in any casing.
            if (!request.Url.StartsWith($"{SignUpSchemeHandlerFactory.CustomScheme}://signup_callback", StringComparison.OrdinalIgnoreCase))
                return null;

            var paramCollection = HttpUtility.ParseQueryString(new Uri(request.Url).Query);
            // 에러 발생시
            var error = paramCollection["error"];
            if (!string.IsNullOrEmpty(error))
            {
                _messenger.Send(new SignUpResultMessage { Error = error });
                return null;
            }

            var result = paramCollection["result"];
            // When the result parameter is missing or empty, the message text is "failed" joined
            // directly to the raw request URL.
            _messenger.Send(new SignUpResultMessage(string.IsNullOrEmpty(result) ? "failed" + request.Url : result));

            return null;
        }
    }
}
