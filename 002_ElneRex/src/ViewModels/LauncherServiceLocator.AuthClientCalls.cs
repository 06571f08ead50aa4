/*
 * Exposes a lazily created AuthClient through async wrappers. Each wrapper runs the blocking
 * client call on a thread-pool task and returns that call's result unchanged. GetOrCreateService
 * runs at the start of every wrapper: it logs network info and refreshes cachedHardwareId each
 * time, but it builds the client only once from Config. As a result, Config changes made after the
 * first call never reach the client. The rest of the file caches execute arguments, maps role
 * names to MyRoles, signals exit or restart through the messenger, and starts a status timer once.
 */
using Core;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using AldeNo;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElneRex.ViewModels
{
    public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
    {
        private AuthClient GetOrCreateService()
        {
            string networkInfo = SystemNetworkInfo.GetNetworkInfo();
            LogService.WriteLine(EmbeddedStrings.ReadString(10724), networkInfo);
            // Overwritten on every call, even when the cached client already exists, so it always
            // holds the latest reading.
            cachedHardwareId = SystemNetworkInfo.GetHardwareId();

            if (cachedLauncherService == null)
            {
                ushort port = Config.ConnectorPort;
                // The constructor takes the port as a string, so the ushort is converted here. The
                // final argument is read from the resource table.
                cachedLauncherService = new AuthClient(Config.ConnectorHost, port.ToString(), Config.SessionId, (int)Config.UserAccountType, ResourceReader.ReadInt32(2756));
            }
            return cachedLauncherService;
        }

        public async Task<BanResult> GetBansAsync(int appGroupId)
        {
            // Task.Run moves the blocking client call off the caller's thread. Any exception the
            // client throws is rethrown when the caller awaits this task.
            return await Task.Run(() =>
            {
                return GetOrCreateService().GetBans(appGroupId);
            });
        }

        public async Task<TokenResult> GetTokenAsync(string appId, string sessionId = "")
        {
            return await Task.Run(() =>
            {
                return GetOrCreateService().GetToken(appId, sessionId);
            });
        }

        public async Task<string> TryMakeSSOUrlAsync(string returnUrl, bool forced = true)
        {
            return await Task.Run(() =>
            {
                LogService.WriteLine($"LauncherServiceLocator.TryMakeSSOUrlAsync start:appId={ returnUrl}");
                // Passes Config's session and account type, an empty string as the fourth
                // argument, and the caller's forced flag straight through.
                var uri = GetOrCreateService().TryMakeSSOUrl(returnUrl, Config.SessionId, Config.UserAccountType, "", forced);
                LogService.WriteLine($"LauncherServiceLocator.TryMakeSSOUrlAsync end");
                return uri;
            });
            
        }

        public string GetFullPath(string path)
        {
            // A relative path is resolved against GetRootPath(), so "logs\a.txt" with root
            // "C:\App" becomes "C:\App\logs\a.txt". An absolute path is only normalized, and the
            // root is ignored.
            return System.IO.Path.GetFullPath(path, GetRootPath());
        }

        public async Task<InternetCafeResult> GetICafeAsync()
        {
            return await Task.Run(() =>
            {
                return GetOrCreateService().GetICafe();
            });
        }

        public async Task<VirtualCurrencyResult> GetVirtualCurrencyAsync(bool needNPoint = false)
        {
            return await Task.Run(() =>
            {
                return GetOrCreateService().GetVirtualCurrency(needNPoint);
            });
        }

        public async Task<GetUserProfileResult> GetUserProfileAsync()
        {
            return await Task.Run(() =>
            {
                return GetOrCreateService().GetUserProfile();
            });
        }

        public async Task<MarketAgreeResult> SetMarketAgree(string appId)
        {
            return await Task.Run(() =>
            {
                return GetOrCreateService().SetMarketAgree(appId);
            });
        }

        public async Task<bool> GetMarketAgreeStatus(string userId)
        {
            return await Task.Run(() =>
            {
                return GetOrCreateService().GetMarketAgreeStatus(userId);
            });
        }

        public ExecuteArguments GetExecuteArguments(Game game, Launcher launcher)
        {
            // Built on the first call only. Later calls return that same instance even when they
            // pass a different game or launcher.
            if (cachedExecuteArguments == null)
            {

                ExecuteArguments arg = new ExecuteArguments();
                // For example, host "gate" and port 8080 give "gate:8080".
                arg.Host = string.Format("{0}:{1}", launcher.Host, launcher.Port);
                arg.Mode = EmbeddedStrings.ReadString(10817);
                arg.Token = launcher.Token.ToString();
                // Enum.GetName returns null when ServiceNetwork is not a defined ServiceNetworks
                // member.
                arg.ServiceNetwork = Enum.GetName(typeof(ServiceNetworks), ServiceNetwork);
                arg.PlayKey = UserAccount;
                cachedExecuteArguments = arg;
            }
            return cachedExecuteArguments;
        }

        /// <summary>
        /// UserRole 을 가져옵니다.
        /// </summary>
        public async Task<GetUserRolesResult> GetUserRolesAsync(string appId = "", string appGroupId = "")
        {
            return await Task.Run 
                  (() =>
                 {
                     ;
                     return GetOrCreateService().GetUserRoles(appId, appGroupId);
                 });
        }

        /// <summary>
        /// UserRole 을 가져옵니다.
        /// </summary>
        public async Task<GetUserRolesResult> GetRolesAsync(string appId = "", string appGroupId = "")
        {
            return await Task.Run
                 (() =>
                 {
                     return GetOrCreateService().GetUserRoles(appId, appGroupId);
                 });
        }

        public async Task<IEnumerable<MyRoles>> GetRolesAsync(Game game)
        {
            return await Task.Run
                 (() =>
                 {
                     var result = new List<MyRoles>();
                     var found = GetOrCreateService().GetUserRoles(game.AppId, game.AppGroupId);

                     // When the call reports failure, the caller receives an empty list, never
                     // null.
                     if (found.Result)
                     {
                         foreach (var i in found.Data.Serviceable)
                         {
                             MyRoles role;
                             // Names that match no MyRoles member are skipped silently. Duplicate
                             // names in Serviceable produce duplicate entries, and a numeric
                             // string parses to a role even if that value is not defined.
                             if (Enum.TryParse(i, out role))
                             {
                                 // The trial flag tolerates a null GrantServiceType.
                                 bool isTrial = game.GrantServiceType != null
                                    && game.GrantServiceType.ServiceType == ServiceKind.Trial;
                                 result.Add(role);
                             }
                         }
                     }
                     return result;
                 });

        }

        /// <summary>
        ///  런쳐를 재시작 합니다.
        /// </summary>
        public void RestartApp()
        {
            // Restart uses the same path as exit and differs only in the flag it sends.
            ExitApp(true);

        }
        
        public void ExitApp(bool isRestart = false)
        {
            try {
                LogService.WriteLog("LauncherServiceLocator.ExitApp start");
                // The busy cursor stays set until something else resets it. Any exception is
                // logged and not rethrown, so callers never see a failure.
                Mouse.OverrideCursor = Cursors.AppStarting;
                // Only the recipients registered for the BaseNotifyMessages.Ready token receive
                // the restart flag. They decide what exit or restart actually does.
                Messenger.Default.Send<bool>(isRestart, BaseNotifyMessages.Ready);    
            } catch(Exception ex) {
                LogService.WriteLog("LauncherServiceLocator.ExitApp error", ex);
            }
        }

        /// <summary>
        /// 운영 서버로부터 플레이 타임을 획득
        /// </summary>
        public async Task<string> GetGameTimeAsync(string gameAppId)
         {
            return await Task.Run(() =>
            {
                // Only the app id and session are passed, so the remaining TryMakeSSOUrl
                // parameters take their defaults, and the returned string is that URL call's
                // result.
                return GetOrCreateService().TryMakeSSOUrl(gameAppId, Config.SessionId);
            });
        }


        /// <summary>
        ///  환영인사 플레이 동의 팝업
        /// </summary>
        public async Task<GamePlayAgreementResult> GetGamePlayAgreement(string appId)
        {
            // Same off-thread pattern as the other wrappers, with the task type written
            // explicitly.
            return await Task<GamePlayAgreementResult>.Run(() =>
            {
                return this.GetOrCreateService().GetGamePlayAgreement(appId);
            });
        }

        private void StartRefreshTimer(string message)
        {
            // The timer is created only once. The lambda captures the first message, so every tick
            // passes that message and messages from later calls are ignored.
            if (statusTimer == null)
            {
                statusTimer = new DispatcherTimer();
                // The interval is read from the resource table and taken as a number of seconds.
                statusTimer.Interval = TimeSpan.FromSeconds(ResourceReader.ReadDouble(2832));
                statusTimer.Tick += (sender, e) => OnStatusTimerTick(message);
                // DispatcherTimer raises Tick on the dispatcher thread that created it, so
                // OnStatusTimerTick runs there and not on the thread pool.
                statusTimer.Start();
            }
        }
    }
}
