/*
 * Exception for third-party sign-in failures in two forms: message-only constructors, and a
 * detailed constructor that stores the provider kind, chosen browser, ticket id, browser
 * rectangle, error code and error text as read-only properties.
 */
using System;
using Formula.Services.ThirdPartySignIn.Data;
using System.Drawing;

namespace ElneRex.Exceptions
{
    public class ThirdPartySignInException : Exception
    {

        ThirdPartyKind thirdPartyKind;
        ExternalBrowserKind selectedBrowser;
        string ticketId;
        Rectangle browserPosition;
        int errorCode;
        string errorMsg;

        /// <summary>
        /// With either message constructor the detail properties keep their defaults: null strings,
        /// zero code, an empty Rectangle and the zero values of both enums.
        /// </summary>
        public ThirdPartySignInException(string message) : base(message)
        {}

        public ThirdPartySignInException(string message, Exception exception) : base(message, exception)
        { }

        /// <summary>
        /// Nothing is passed to base here, so Message holds the framework's default text and the
        /// details are only in the properties.
        /// </summary>
        public ThirdPartySignInException(ThirdPartyKind thirdPartyKind, ExternalBrowserKind selectedBrowser, string ticketId, Rectangle browserPosition, int errorCode, string errorMsg)
        {
            this.thirdPartyKind = thirdPartyKind;
            this.selectedBrowser = selectedBrowser;
            this.ticketId = ticketId;
            this.browserPosition = browserPosition;
            this.errorCode = errorCode;
            this.errorMsg = errorMsg;
        }

        public ThirdPartyKind ThirdPartyKind => thirdPartyKind;
        public ExternalBrowserKind SelectedBrowser => selectedBrowser;
        public string TicketId => ticketId;
        public Rectangle BrowserPosition => browserPosition;
        public int ErrorCode => errorCode;
        public string ErrorMsg => errorMsg;
    }
}
