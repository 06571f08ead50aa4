/*
 * Turns each request on its registered custom scheme into a messenger notification that carries
 * the URL-decoded address.
 */
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.Messaging;
using ElneRex.Services;
using System.Web;

namespace ElneRex.CefHandlers
{
    public class AuthenticatorSchemeHandlerFactory : ISchemeHandlerFactory
    {
        readonly IMessenger _messenger;
        public static string CustomScheme;

        public AuthenticatorSchemeHandlerFactory(IMessenger messenger)
        {
            _messenger = messenger;
        }

        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            var msg = new CustomSchemeUrlMessage(new WebRequestContext(HttpUtility.UrlDecode(request.Url)));
            _messenger.Send(msg);
            // Returning null means this factory supplies no resource handler, so nothing is served
            // for the request here.
            return null;
        }
    }
}
