/*
 * Builds a MyProfile for the last login: the nickname comes from the login result's text form and
 * NCoin from the virtual-currency balance service.
 */
using CefSharp;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight;
using Fenberia.Infrastructure;
using AldeNo;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Linq;

namespace ElneRex.Models
{
    public class MyProfileService : IMyProfileService
    {
        public MyProfileService()
        {
        }

        public async Task<MyProfile> GetMyProfile()
        {
            MyProfile result = new MyProfile();

            result.NickName = Core.LoginResultHolder.LastLoginResult?.ToString();

            // The balance is fetched with the last login's session id and the region's test-mode
            // flag.
            VirtualCurrencyResult resultVirtualCurrency = await GlobalServices.NPVirtualCurrencyService.GetBalanceAsync(Core.LoginResultHolder.LastLoginResult.SessionId, ServiceRegionProvider.IsTestMode);

            // NCoin is the sum of every balance's Total, e.g. totals 100 and 50 give "150"; a null
            // result gives "0", while null Balances leaves NCoin null.
            result.NCoin = resultVirtualCurrency != null
                            ? resultVirtualCurrency.Balances?.Sum((BalanceInfo b) => b.Total).ToString()
                            : "0";

            return result;
        }
    }
}
