// Stand-in for the platform client library's sign-in telemetry: keeps what was sent, sends nothing out.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using Formula.Services.ThirdPartySignIn;
using Formula.Services.ThirdPartySignIn.Data;

namespace Formula
{
    public static class RequestTrace
    {
        public static ConcurrentQueue<KeyValuePair<string, IDictionary<string, string>>> Sent { get; } = new ConcurrentQueue<KeyValuePair<string, IDictionary<string, string>>>();

        public static void Send(string name, IDictionary<string, string> values)
        {
            Sent.Enqueue(new KeyValuePair<string, IDictionary<string, string>>(name, values));
        }
    }

    public class ApplicationInfoEntry
    {
        public static ConcurrentQueue<ApplicationInfoEntry> Sent { get; } = new ConcurrentQueue<ApplicationInfoEntry>();

        public static void Send(ApplicationInfoEntry entry)
        {
            Sent.Enqueue(entry);
        }
    }

    public class ThirdPartySignInFailedEntry : ApplicationInfoEntry
    {
        public ThirdPartySignInFailedEntry(ThirdPartyKind kind, ThirdPartySignInStatus status, string errorMessage, Rectangle window, int resultCode, string resultValue)
        {
            Kind = kind;
            Status = status;
            ErrorMessage = errorMessage;
            ResultCode = resultCode;
            ResultValue = resultValue;
        }

        public ThirdPartyKind Kind { get; }
        public ThirdPartySignInStatus Status { get; }
        public string ErrorMessage { get; }
        public int ResultCode { get; }
        public string ResultValue { get; }
    }
}
