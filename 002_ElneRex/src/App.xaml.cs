using Fenberia.Controls;
using GalaSoft.MvvmLight.Messaging;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Fenberia.Data;
using GalaSoft.MvvmLight.Ioc;
using NC.Launcher;
using NC.Launcher.Views;
using Timer = System.Timers.Timer;
using NP.Sdk;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace ElneRex
{
    public partial class App : Application
    {
        public static string DefaultVesion = ElneRex.Properties.Settings.Default.DefaultVesion;
        public static string DefaultVesionForUserAgent = ElneRex.Properties.Settings.Default.DefaultVesionForUserAgent;
        public static string Name = ElneRex.Properties.Settings.Default.Name;
        private static string UserSettingsConfig = ElneRex.Properties.Settings.Default.UserSettingsConfig;
        private static string AppSettingsElement = ElneRex.Properties.Settings.Default.AppSettingsElement;

        private static string Redist2015RegistryPath = ElneRex.Properties.Settings.Default.Redist2015RegistryPath;
        private static string Redist2015RegistryKey = ElneRex.Properties.Settings.Default.Redist2015RegistryKey;
        private static int Redist2015InstalledValue = ElneRex.Properties.Settings.Default.Redist2015InstalledValue;
        private static string Redist2015GuideUriLineage = ElneRex.Properties.Settings.Default.Redist2015GuideUriLineage;
        private static string Redist2015GuideUriBns = ElneRex.Properties.Settings.Default.Redist2015GuideUriBns;
        private static string Redist2015GuideUriAion = ElneRex.Properties.Settings.Default.Redist2015GuideUriAion;

        private static string LauncherDownloadUrlBns = ElneRex.Properties.Settings.Default.LauncherDownloadUrlBns;
        private static string LauncherDownloadUrlAion = ElneRex.Properties.Settings.Default.LauncherDownloadUrlAion;
        private static string LauncherDownloadUrlLineage = ElneRex.Properties.Settings.Default.LauncherDownloadUrlLineage;
        private static string LauncherDownloadUrlLineage2 = ElneRex.Properties.Settings.Default.LauncherDownloadUrlLineage2;
        public static string MainWindowTitle = ElneRex.Properties.Settings.Default.MainWindowTitle;
        public static string AppIconPath = ElneRex.Properties.Settings.Default.AppIconPath;
        private static string KB2468871Url = ElneRex.Properties.Settings.Default.KB2468871Url;

        private static int DefaultConnectionLimit = ElneRex.Properties.Settings.Default.DefaultConnectionLimit;
        private static Views.SplashWindow _SplashWindow = null;

        private bool initialized;
        
        public App()
        {
            //NPSDK 관련 더이상 초기화가 필요없고 WebSocketSharp은 .Net 4.6에서는 Tls12를 그냥 사용할수있다.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                       
            //일단은 네셔널게이트웨이 Range가 80에서 숫자3개로 되어있는데 .Net에서는 백로그를 기본적으로 5를쓰고
            //CEF에서 네셔널게이트웨이까지 연결하려면 열개는되어줘야 얼마되지는 않지만 속도차가 있다
            ServicePointManager.DefaultConnectionLimit = DefaultConnectionLimit;

            // The handler is attached in the constructor so it also covers failures during
            // OnStartup.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        /// <summary>
        /// This hides Application.Current with a typed accessor. The cast fails if the running
        /// Application isn't this class.
        /// </summary>
        public static App Current =>
            (App)Application.Current;

        protected override async void OnStartup(StartupEventArgs e)
        {
            // 게임 클라이언트 프로세스가 잘못 실행되는 현상이 있다. 클라이언트 프로세스 목록을 캐쉬 하기 전에 우선 초기화 한다.

            var objActiveClient = GameServiceClient.Current as GameServiceClient;
            // This applies only when Current is the concrete GameServiceClient. The path must be
            // set before the kill and cache steps below use it.
            if (null != objActiveClient)
            {
                objActiveClient.ActivePath = LauncherHelper.GetInstallPath();
            }

            // Stray clients are stopped before the cache is built, so the cache never lists a
            // process that is about to end.
            LauncherHelper.KillClientProcesses();

            // 게임 클라이언트 프로세스 목록을 캐쉬 한다.
            GameServiceClient.Current.CacheGameClient();
            // BnS 게임을 실행한 계정은 NC런처에서 실행되는 게임이 아니다. 이를 설정 한다.  (설정을 지원하지 않는 게임은 내부에서 무시 됨)

            // 다른 게임을 실행중 이면 처리 하지 않는다.
            if (true != GameServiceClient.Current.IsRunGame())
            {
                // An account from another running game is never loaded over the current one.
                GameServiceClient.Current.LoadRunningGameAccount();
            }



            
            // A splash window is touched only through its own dispatcher, because WPF windows
            // belong to the thread that made them. When no splash exists, the Thread comparison is
            // against null, so this block still runs and only resets the field.
            if (Thread.CurrentThread != App._SplashWindow?.Dispatcher?.Thread)
            {
                App._SplashWindow?.Dispatcher?.Invoke(() =>
                {
                    App._SplashWindow?.Close();
                });
                App._SplashWindow = null;
            }

            // Runs only when the splash belongs to a thread other than this one. Creation and Show
            // are both marshalled to that thread's dispatcher.
            if (Thread.CurrentThread != App._SplashWindow?.Dispatcher?.Thread)
            {
                App._SplashWindow = App._SplashWindow ?? App._SplashWindow?.Dispatcher?.Invoke(() => { return new Views.SplashWindow(); });
                if (App._SplashWindow != null)
                {
                    App._SplashWindow?.Dispatcher?.Invoke(() => { App._SplashWindow?.Show(); });
                }
            }


            // Init is awaited before base.OnStartup, so startup handlers in the base class see a
            // finished initialisation. OnStartup is async void, so its caller doesn't wait for
            // this, and an exception here reaches the dispatcher's unhandled handler.
            await Init();

            base.OnStartup(e);
        }

        /// <summary>
        /// Warns about a missing runtime and sets the guide link that matches the service.
        /// </summary>
        private void ShowRedistributableAlerts()
        {
            if (Core.SingletonHolder03.Invoke() == Core.ResourceReader.ReadInt32(1096))
            {
                Core.InstanceHolder0463.Invoke(Core.ResourceReader.ReadInt32(1100));
            }

            string serviceCode = Core.SingletonHolder0154.Invoke();
            // This is the default guide. It is replaced only when the check below fails and the
            // service code matches one of the three known codes. Any other code keeps the default.
            string guideUri = Core.EmbeddedStrings.ReadString(3517);
            if (!Core.InstanceHolder0734.Invoke(serviceCode))
            {
                if (Core.InstanceHolder0374.Call(serviceCode, Core.EmbeddedStrings.ReadString(3592)))
                {
                    guideUri = Core.EmbeddedStrings.ReadString(3603);
                }
                else if (Core.InstanceHolder0374.Call(serviceCode, Core.EmbeddedStrings.ReadString(3678)))
                {
                    guideUri = Core.EmbeddedStrings.ReadString(3693);
                }
                else if (Core.InstanceHolder0374.Call(serviceCode, Core.EmbeddedStrings.ReadString(3776)))
                {
                    guideUri = Core.EmbeddedStrings.ReadString(3783);
                }
            }

            AlertWindow alert = Core.AmberBeacon.Invoke();
            Core.StaticHolder0182.Call(alert, ReadText(Core.InstanceHolder058.Invoke(), Core.EmbeddedStrings.ReadString(3868)));
            Core.InstanceHolder091.Call(alert, ReadText(Core.InstanceHolder058.Invoke(), Core.EmbeddedStrings.ReadString(3903)));
            Core.Holder116.Call(alert, ReadText(Core.InstanceHolder058.Invoke(), Core.EmbeddedStrings.ReadString(3924)));
            Core.Harvester.Call(alert, guideUri);
            Core.SharedHolder108.Call(alert);
        }

        private void WriteLauncherSettings()
        {
            string settingsPath;
            // The settings path depends on the region and on one numeric setting. Each branch
            // picks between two fixed paths.
            if (Core.DefaultHolder078.Invoke(ServiceRegions.BRILELIN, Core.InstanceHolder313.Call(Core.Holder1103.Invoke())))
            {
                settingsPath = (int)Core.SingletonHolder0282.Call(Core.Holder1103.Invoke()) == Core.ResourceReader.ReadInt32(1164)
                    ? Core.EmbeddedStrings.ReadString(4048)
                    : Core.EmbeddedStrings.ReadString(3975);
            }
            else
            {
                settingsPath = (int)Core.SingletonHolder0282.Call(Core.Holder1103.Invoke()) == Core.ResourceReader.ReadInt32(1168)
                    ? Core.EmbeddedStrings.ReadString(4194)
                    : Core.EmbeddedStrings.ReadString(4121);
            }

            string version = Core.InstanceHolder075.Invoke();
            // Settings, version and diagnostics are written together in one call, so they describe
            // the same run.
            Core.SingletonHolder0612.Invoke(settingsPath, version, BuildDiagnosticsInfo());
            Core.InstanceHolder36.Invoke(Core.EmbeddedStrings.ReadString(2863), Core.FleetZenith.Call(Core.SingletonHolder0174.Invoke()));
            Core.InstanceHolder36.Invoke(Core.EmbeddedStrings.ReadString(2948), Core.Scheduler.Call(Core.SingletonHolder0174.Invoke()).ToString());
            Core.Holder972.Invoke(Core.EmbeddedStrings.ReadString(4267));
        }

        private void ShowUpdateAlert()
        {
            AlertWindow alert = Core.AmberBeacon.Invoke();
            Core.StaticHolder0182.Call(alert, ReadText(Core.InstanceHolder058.Invoke(), Core.EmbeddedStrings.ReadString(4306)));
            Core.InstanceHolder091.Call(alert, ReadText(Core.InstanceHolder058.Invoke(), Core.EmbeddedStrings.ReadString(4337)));
            // The splash is closed before the alert is shown, so it can't cover the alert.
            CloseSplash();
            Core.SharedHolder108.Call(alert);
        }

        /// <summary>
        /// Reads a member named at run time from an object of unknown type, the same way a dynamic
        /// member access would, and converts the result to string. A missing member raises
        /// RuntimeBinderException instead of failing at compile time.
        /// </summary>
        private static string ReadText(object source, string memberName)
        {
            var getMember = CallSite<Func<CallSite, object, object>>.Create(
                Microsoft.CSharp.RuntimeBinder.Binder.GetMember(
                    CSharpBinderFlags.None,
                    memberName,
                    typeof(App),
                    new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
            var toText = CallSite<Func<CallSite, object, string>>.Create(
                Microsoft.CSharp.RuntimeBinder.Binder.Convert(CSharpBinderFlags.None, typeof(string), typeof(App)));
            // The member value is fetched first and then converted. A value that can't convert to
            // string throws here, and a null member yields null.
            return toText.Target(toText, getMember.Target(getMember, source));
        }
    }
}
