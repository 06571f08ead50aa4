// Stand-in for the platform's FIDO service: the security-key requests it has open, by request token.
using System.Collections.Concurrent;
using NP.Sdk;

namespace Core
{
    internal static class FidoRequests
    {
        public static readonly ConcurrentDictionary<string, PlatformSession> Open = new ConcurrentDictionary<string, PlatformSession>();
    }
}
