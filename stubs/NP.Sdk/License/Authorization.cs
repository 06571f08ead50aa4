// Stand-in for the platform SDK's licence check: whether the signed-in account holds a licence to play, and the minimum
// versions the stand-in platform was given.
using System.Threading.Tasks;

namespace NP.Sdk.License
{
    public static class Authorization
    {
        public static double MinVersionAppver { get; set; }

        public static double MinVersionGameVersion { get; set; }

        public static double MinGameVersion { get; set; }

        public static bool UseWelcomePage { get; set; }

        /// <summary>True only for a fully signed-in session whose account is not banned and holds a licence.</summary>
        public static Task<bool> CheckMemberAuth()
        {
            var s = StandInPlatform.CurrentSession;
            return Task.FromResult(s != null && s.IsSignedIn && !s.Account.IsBanned(System.DateTime.Now) && s.Account.HasLicense);
        }
    }
}
