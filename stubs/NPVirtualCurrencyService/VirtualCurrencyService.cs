// Stand-in for the platform's virtual-currency service: answers the balances of the stand-in platform account whose
// open session the access token names; an unknown or ended session gets no reply (null).
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;
using NP.Sdk;

namespace NPVirtualCurrencyService
{
    public class VirtualCurrencyService
    {
        /// <summary>The test-mode flag picks no other ledger here: the stand-in platform keeps one set of accounts.</summary>
        public Task<VirtualCurrencyResult> GetBalanceAsync(string accessToken, bool isTestMode)
        {
            PlatformSession session = StandInPlatform.FindSession(accessToken);
            if (session == null || !session.IsSignedIn)
                return Task.FromResult<VirtualCurrencyResult>(null);
            return Task.FromResult(new VirtualCurrencyResult
            {
                Balances = session.Account.Balances.Select(b => new BalanceInfo { CurrencyGroup = b.Key, Balance = b.Value, Total = b.Value }).ToList()
            });
        }
    }
}
