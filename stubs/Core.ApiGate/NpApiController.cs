// Stand-in for the platform's REST controller: answers subscription, geolocation, internet-cafe and maintenance calls
// from the stand-in platform (its settings and the account of the session the client holds now).
using Fenberia.Data.Models.NPData;
using NP.Sdk;

namespace Core
{
    public class NpApiController
    {
        public NpApiController(string basePath, string gameUrl, object options)
        {
            BasePath = basePath;
            GameUrl = gameUrl;
        }

        public string BasePath { get; }

        public string GameUrl { get; }

        private static PlatformAccount SignedInAccount(string userId = null)
        {
            var s = StandInPlatform.CurrentSession;
            if (s == null || !s.IsSignedIn) return null;
            return userId == null || s.Account.UserId == userId ? s.Account : null;
        }

        /// <summary>Return code "0" when the account holds a subscription to the game group, "1" when not.</summary>
        public GameSubscriptionResult GetGameSubscription(string appGroupCode)
        {
            var a = SignedInAccount();
            if (a == null) return null;
            return new GameSubscriptionResult { ReturnCode = a.Subscriptions.Contains(appGroupCode ?? string.Empty) ? "0" : "1" };
        }

        public GeolocationResponse GetGeolocation()
        {
            return new GeolocationResponse { CountryCode = StandInPlatform.CountryCode };
        }

        public InternetCafeChargeResult GetInternetCafeCharge(string appId, string userId)
        {
            var a = SignedInAccount(userId);
            if (a == null || a.InternetCafeId <= 0) return null;
            return new InternetCafeChargeResult { TotalAmount = a.CafeTotalAmount, AmountBalance = a.CafeAmountBalance };
        }

        public InternetCafeChargeModeResult PostInternetCafeCharge(int multiChargeOn)
        {
            var a = SignedInAccount();
            if (a == null || a.InternetCafeId <= 0) return null;
            a.CafeChargeMode = multiChargeOn;
            return new InternetCafeChargeModeResult { Result = true, MultiChargeOn = multiChargeOn };
        }

        public NPPolicyMaintenanceResult GetLauncherMaintenance()
        {
            var result = new NPPolicyMaintenanceResult();
            result.SetStatus((PolicyMaintenanceStatus)StandInPlatform.MaintenanceStatus);
            return result;
        }
    }
}
