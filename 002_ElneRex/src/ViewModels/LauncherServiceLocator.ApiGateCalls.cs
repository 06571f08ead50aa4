/*
 * Wraps calls to the ApiGate service for ban status, Steam login tokens, internet cafe validation,
 * virtual currency and user profile. Each method reads ApiGate into a local, awaits one call and
 * returns its result as is, null included. On a null result most methods copy the gateway's last
 * error into LastError. GetToken builds on GetSteamToken, and GetVirtualCurrency and
 * GetUserProfileInfo read the user id from LoginResult.
 */
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight;
using System.Threading.Tasks;

namespace ElneRex.ViewModels
{
    public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
    {
        public async Task<BanResult> GetBanResult(int slotIndex)
        {
            // Using one local means the error is read from the same gateway instance that made the
            // call.
            var launcherService = ApiGate;
            var loginData = await launcherService.GetBanResultAsync(slotIndex, string.Empty);

            // BanData is assigned even when the call returns null, so a failed lookup also
            // replaces any earlier ban data.
            BanData = loginData;
            if(BanData == null)
            {
                LastError = launcherService.GetLastError();
            }
            return BanData;
        }

        public async Task<TokenResult> GetSteamToken(string email, string password)
        {
            var launcherService = ApiGate;
            var loginData = await launcherService.GetSteamLoginAsync(email, password);
            if(loginData == null)
            {
                LastError = launcherService.GetLastError();
            }
            return loginData;
        }

        public async Task<string> GetToken(string defaultValue, bool allowCache = false)
        {
            // Empty input or no context game gives an empty string, not defaultValue.
            if (string.IsNullOrEmpty(defaultValue) || ContextGame == null)
            {
                return string.Empty;
            }

            if (LoginResult == null)
            {
                return defaultValue;
            }

            // Without allowCache, a Steam lookup only happens in development mode.
            if (!allowCache && !Checkout.IsDevelopmentMode)
            {
                return defaultValue;
            }

            // The selected game's login email is sent with an empty password.
            var response = await GetSteamToken(SelectedGame.LoginEmail, "");
            if (response == null)
            {
                return string.Empty;
            }
            // The result joins nickname, server name and defaultValue: nickname "A", server "S"
            // and default "x" give "ASx".
            return string.Concat(response?.Nickname, SelectedGame.ServerName, defaultValue);
        }

        public async Task<InternetCafeResult> InternetCafeGetVaild()
        {
            var npapi = ApiGate;
            var result = await npapi.GetVaildInTernetCaFeInformation();
            if (result == null)
            {
                LastError = npapi.GetLastError();
            }

            return result;
        }

        public async Task<VirtualCurrencyResult> GetVirtualCurrency(bool useAlternate)
        {
            var gpid = ApiGate;
            CurrencyGroups currencyGroups;
            // Taiwan is the only region where useAlternate changes the group; any unlisted region
            // falls back to Alliance.
            switch (ContextGame.ServiceRegion.Type)
            {
                case ServiceRegionType.Taiwan:
                    currencyGroups = useAlternate ? CurrencyGroups.Covenant : CurrencyGroups.Alliance;
                    break;
                case ServiceRegionType.Korea:
                    currencyGroups = CurrencyGroups.REDCANDLE;
                    break;
                case ServiceRegionType.Japan:
                    currencyGroups = CurrencyGroups.JP;
                    break;
                case ServiceRegionType.Global:
                    currencyGroups = CurrencyGroups.Global;
                    break;
                default:
                    currencyGroups = CurrencyGroups.Alliance;
                    break;
            }

            var loginData = await gpid.GetVirtualCurrencyAsync(LoginResult.UserId, currencyGroups);
            if (loginData == null)
            {
                LastError = gpid.GetLastError();
            }

            return loginData;
        }

        public async Task<GetUserProfileResult> GetUserProfileInfo()
        {
            var npapi = ApiGate;
            var loginData = await npapi.GetUserProfileAsync(LoginResult?.UserId);
            if (loginData == null)
            {
                // A failed profile lookup sets BtnEnable to true instead of recording LastError.
                BtnEnable = true;
            }
            return loginData;
        }
    }
}
