/*
 * Carries a WebRequestContext as an MvvmLight message; the context is set once at construction and
 * read through Context.
 */
using ElneRex.Services;

namespace ElneRex.Messaging
{
    using GalaSoft.MvvmLight.Messaging;

    public class CustomSchemeUrlMessage : MessageBase
    {
        private readonly WebRequestContext _context;

        public CustomSchemeUrlMessage(WebRequestContext context)
        {
            this._context = context;
        }

        public WebRequestContext Context
        {
            get { return this._context; }
        }
    }
}
