// Stand-in for the platform's account service library: turns a dotted version into the single number the policy
// service compares, and holds the service address (a setting; it points at 127.0.0.1 unless set).
using System;

namespace NPAccountSvc
{
    public static class NPAccountManager
    {
        public static class HotlineUpdater
        {
            /// <summary>"1.2.3.4" gives 1002003004: three digits for each part after the first; missing parts count as 0.</summary>
            public static long GetDecimalVersion(object version)
            {
                var parts = (version?.ToString() ?? string.Empty).Split('.');
                long result = 0;
                for (int i = 0; i < 4; i++)
                {
                    long part = i < parts.Length && long.TryParse(parts[i], out var p) ? p : 0;
                    result = i == 0 ? part : result * 1000 + Math.Min(part, 999);
                }
                return result;
            }
        }

        public static class Constants
        {
            public static string NPSERVICE_POLICY_MAINTENANCE_APIURL { get; set; } = "http://127.0.0.1/policy/maintenance";
        }
    }
}
