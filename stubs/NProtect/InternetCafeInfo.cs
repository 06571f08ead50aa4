// Stand-in for NProtect's internet-café library (NetCafeLib2): answers the café id this PC is
// registered at from its setting (NPROTECT_CAFE_ID, or set by the host); 0 when it is in no café.
using System;

namespace NProtect.NetCafeLib2
{
    public static class InternetCafeInfo
    {
        public static int CafeId { get; set; } = int.TryParse(Environment.GetEnvironmentVariable("NPROTECT_CAFE_ID"), out var id) ? id : 0;
    }
}
