/*
 * Coordinates the launcher's account and service calls for one game through lazily built, cached
 * helpers: an API gate, a content downloader, a path provider and a session client. ContextGame
 * must be set first, because the gate, the downloader and the path provider read its service name,
 * region or install path when they are built. Login, IP-check and sign-out calls all pass through
 * the gate from GetApiGate. Session end notices from the client are relayed to subscribers through
 * OnKicked.
 */
using GalaSoft.MvvmLight;

using ElneRex.Settings;

namespace ElneRex.ViewModels
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Security;
    using System.Threading.Tasks;
    using Core;
    using Fenberia.Data;
    using Fenberia.Data.Models.NPData;
    using JetBrains.Annotations;
    using Fenberia.Data.AppLanguages;

    public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
    {
        /// <summary>
        /// Built once by GetApiGate and reused after that, so a ContextGame change made later does
        /// not rebuild it.
        /// </summary>
        private ApiGate apiGate;
        /// <summary>
        /// The session client; ReleaseSession disposes it and sets this back to null.
        /// </summary>
        private AuthClient cachedLauncherService;
        /// <summary>
        /// Refreshed whenever the gate or the downloader is built.
        /// </summary>
        private string cachedHardwareId;
        private ContentDownloader contentDownloader;
        private LocalPathProvider authInfo;
        private ExecuteArguments cachedExecuteArguments;
        private System.Windows.Threading.DispatcherTimer statusTimer;
        private bool isAuthenticating;
        private EventHandler nCoinRechargedHandler;
        private SessionChangedHandler kickedHandler;
        private System.Collections.Generic.IList<GameGroup> gameGroups;

        /// <summary>The gate of the current service (built on first use).</summary>
        private ApiGate ApiGate => GetApiGate();

        public LoginResult LoginResult { get; set; }

        /// <summary>The game the launcher's service calls are made for.</summary>
        public Game ContextGame { get; set; }

        /// <summary>The service region of the game the calls are made for; null before one is set.</summary>
        public ServiceRegion GetServiceRegion()
        {
            return ContextGame?.ServiceRegion;
        }

        /// <summary>The last ban check's answer; null when it failed.</summary>
        public BanResult BanData { get; set; }

        /// <summary>Cleared while a profile load runs; set again when it fails.</summary>
        public bool BtnEnable { get; set; }

        /// <summary>The play key handed to the game on start.</summary>
        public string UserAccount { get; set; }

        /// <summary>The service network the launcher runs against.</summary>
        public ServiceNetworks ServiceNetwork { get; set; }

        public ErrorResult LastError { get; set; }

        /// <summary>
        /// Passes the call through to GetMyRolesAsync unchanged.
        /// </summary>
        public Task<System.Collections.Generic.IEnumerable<Fenberia.Data.Enums.MyRoles>> GetLauncherRolesAsync()
        {
            return GetMyRolesAsync();
        }

        /// <summary>
        /// Passes both arguments through to GetAvailableTagGroupsAsync, which takes them in the
        /// opposite order.
        /// </summary>
        public Task<System.Collections.Generic.IList<GameGroup>> GetGameGroupAsync(bool needRefresh = false, Predicate<Game> gamefilter = null)
        {
            return GetAvailableTagGroupsAsync(gamefilter, needRefresh);
        }

        public ApiGate GetApiGate()
        {
            // Any gate built earlier is returned as is, so the setup below runs only while the
            // field is null.
            if (apiGate is object)
                return apiGate;

            // The local IP address is used only in this log line.
            string localIpAddress = SystemNetworkInfo.GetLocalIpAddress();
            AldeNo.Logger.Instance.Info("Read Api Gate URL File " + localIpAddress);

            cachedHardwareId = SystemNetworkInfo.GetHardwareId();
            // The handler accepts a server certificate only when the TLS check reports no policy
            // errors. It is added only on the call that builds the gate.
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            // Throws if ContextGame is null. With a service name of "X", the gate reads "XURL.txt"
            // from the user settings folder.
            string apiGateUrlFile = Path.Combine(GetRootPath(), ContextGame.ServiceName + "URL.txt");

            apiGate = new ApiGate(ContextGame.ServiceName, ContextGame.ServiceRegion, (int)ContextGame.ServiceRegion.Type, cachedHardwareId, apiGateUrlFile, "1_6_1_0", 0, "ElneRex", LauncherSetting.Instance.Version, null);
            // Gate errors are routed to a handler built on the app insights instance from the
            // default IoC container.
            apiGate.ErrorHandler = new Services.AnalyticsErrorHandler(GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<Fenberia.Infrastructure.IAppInsights>());
            return apiGate;
        }

        private ContentDownloader GetOrCreateDownloader()
        {
            // The hardware id is read again on every call, even when the downloader below is
            // already cached.
            cachedHardwareId = SystemNetworkInfo.GetHardwareId();
            return contentDownloader = contentDownloader ?? new ContentDownloader(ContextGame.ServiceName, LauncherInfo.RootPath, LauncherInfo.Version, cachedHardwareId, "Launcher");
        }

        private LocalPathProvider GetOrCreatePathProvider()
        {
            return authInfo = authInfo ?? new LocalPathProvider(ContextGame.InstallPath);
        }

        private AppLanguage GetGameLanguage(Game g)
        {
            // Settings for this game id may be missing, in which case the saved language code is
            // null.
            var s = LauncherSetting.Instance.GameSettings.GetOrDefault(g.GameId);
            string lookupLanguageCode = s?.Language;
            // Single-language games get null whatever language is saved.
            if (!g.IsMultiLanguage)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(lookupLanguageCode))
            {
                // With a saved code of "en" and game languages {"ko", "en"}, the "en" entry is
                // returned.
                var language = g.AppLanguages.FirstOrDefault(l => l.Code == lookupLanguageCode);

                if (!(language is null))
                {
                    return language;
                }
            }

            // Used when no code is saved or none matches. First throws if the game lists no
            // languages.
            return g.AppLanguages.First();
        }

        private IGameUpdater CreateGameUpdater([NotNull] Game game)
        {
            if (game is null)
            {
                throw new ArgumentNullException($"{nameof(game)}");
            }

            // A game type other than 0 gets an updater from the repository. Type 0 gets a patcher
            // set to the game's default app language and its sound language.
            IGameUpdater gameUpdater = game.GameType != 0 ? GameUpdaterRepository.CreateGameUpdaterInstance(game) : new LocalizableGamePatcher(game, game.DefaultAppLanguage.Code, game.DefaultAppLanguage.CustomSoundLanguageCode);
            gameUpdater.RunOnSite = LauncherInfo.RunOnSiteCode != 0;
            gameUpdater.PatchPath = GameSetting.GetPatchPath(game.GetCode());
            gameUpdater.InstanceId = LauncherInfo.InstanceId;
            gameUpdater.LauncherGameId = ContextGame?.GameId;
            gameUpdater.AccountId = LauncherSetting.Instance.AccountId.ToString();
            // Test mode is passed to the updater as the trailing 1 or 0 in this memo.
            gameUpdater.Memo = LauncherSetting.Instance.IsTestMode ? "Launcher,1" : "Launcher,0";

            return gameUpdater;
        }

        /// <summary>
        /// 유저설정 폴더 얻기
        /// </summary>
        public static string GetRootPath()
        {
            return NCFileUserPath.SetRootPath(Launcher.Instance.Environment);
        }

        private void ReleaseSession()
        {
            if (cachedLauncherService is null)
            {
                return;
            }

            try
            {
                // A failure while disposing is only logged, so the field below is cleared either
                // way.
                cachedLauncherService.Dispose();
            }
            catch (Exception e)
            {
                AldeNo.Logger.Instance.Error(e);

                AldeNo.Logger.Instance.Debug("LauncherServiceLocator.CancelPreviousIpAuthVerifying() End Debug Location");
            }

            cachedLauncherService = null;
        }

        /// <summary>
        /// 아이피 제재 번호 발송
        /// </summary>
        public async Task<IpAuthCodeResult> SendIpAuthCodeAsync()
        {
            return await ApiGate.SendIpAuthCodeAsync();
        }

        /// <summary>
        /// 아이피 제재 코드 유효성 확인
        /// </summary>
        public async Task<VerifyResult> VerifyIpAuthCodeAsync(string ipAuthCode)
        {
            return await ApiGate.VerifyIpAuthCodeAsync(ipAuthCode);
        }

        /// <summary>
        /// 아이피 제제 인증 정보 저장
        /// </summary>
        public async Task<SaveIpResult> SaveMyIpAsync()
        {
            return await ApiGate.SaveMyIpAsync();
        }

        /// <summary>
        /// 세션을 생성합니다. (로그인)
        /// </summary>
        public async Task<ValidateResult> LoginAsync(string loginName, string password)
        {
            // ConfigureAwait(true) resumes on the caller's context, which keeps the result on the
            // UI thread when the call starts there.
            return await ValidateAsync(loginName, password).ConfigureAwait(true);
        }

        /// <summary>
        /// 세션 생성에 필요한 정보가 클라이언트에 저장되어 있는 경우 로그인 (자동로그인)
        /// </summary>
        public async Task<ValidateResult> ResumeLoginAsync()
        {
            return await ValidateAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// 페이스북, 구글 계정으로 로그인
        /// </summary>
        /// <param name="authnToken">인증 토큰</param>
        /// <param name="providerCode">인증 방식</param>
        public async Task<ValidateResult> LoginWithSocialMediaAsync(string authnToken, string providerCode = "np")
        {
            // The validator comes from the current region and is handed the shared gate; "np" is
            // the provider used when none is given.
            return await CreateAccountValidator().ValidateTokenLoginAccount(authnToken, providerCode, GetApiGate()).ConfigureAwait(true);
        }

        /// <summary>
        /// 계정 이벤트 교체
        /// </summary>
        private void RebindSessionEvent()
        {
            var service = GetOrCreateService();

            if (service is null)
            {
                return;
            }

            // Removing the handler before adding it keeps it subscribed only once, however often
            // the rebind runs.
            service.Kicked -= OnServiceError;

            service.Kicked += OnServiceError;
        }

        /// <summary>
        /// The platform ended the session (kicked or signed in elsewhere): passed on to the Kicked subscribers.
        /// </summary>
        private void OnServiceError(object sender, SessionChangedEventArgs e)
        {
            OnKicked(e);
        }

        /// <summary>
        /// 계정 발급자를 생성한다.
        /// </summary>
        private AccountValidator CreateAccountValidator()
        {
          AccountValidator result;
          // All four branches, the default included, return an NCSAccountValidator, so the region
          // type does not yet change the result.
          switch (ServiceRegionProvider.GetServiceRegionType(GetServiceRegion()))
          {
            case ServiceRegionType.Staging:
              result = new NCSAccountValidator();
              break;

            case ServiceRegionType.Alpha:
              result = new NCSAccountValidator();
              break;

            case ServiceRegionType.Beta:
              result = new NCSAccountValidator();
              break;

            default:
              result = new NCSAccountValidator();
              break;
          }
          return result;
        }

        /// <summary>
        /// 로그아웃 합니다.
        /// </summary>
        public async Task<bool> SignOutAsync()
        {
            // The continuation may resume off the UI thread. A failed sign-out throws from the
            // await, so true is returned only after the gate call completes.
            await GetApiGate().SignOutAsync().ConfigureAwait(false);

            AldeNo.Logger.Instance.Info("Sign out is completed successfully");
            return true;
        }
    }
}
