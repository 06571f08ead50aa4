/*
 * Configures and starts the ElneRex WPF application, and shows its startup alerts. Static fields
 * copy values from the application settings once, when the type is initialized. The constructor
 * sets process-wide HTTP options and hooks the dispatcher exception handler. The helper methods
 * read values and call actions through delegates on Core, and take display text from a localized
 * source by member name through ReadText. WriteLauncherSettings picks a path string by region and
 * network, then passes it with the version and diagnostics info to an initialization delegate.
 */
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
        /// <summary>
        /// Settings values are copied once, when the type is initialized, so later changes to the
        /// settings object are not seen by these fields.
        /// </summary>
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
        /// <summary>
        /// AppIconPath has no initializer, so it stays null until something assigns it.
        /// </summary>
        public static string AppIconPath;
        private static string KB2468871Url = ElneRex.Properties.Settings.Default.KB2468871Url;

        private static int DefaultConnectionLimit = ElneRex.Properties.Settings.Default.DefaultConnectionLimit;

        public static bool IsInHouse = ElneRex.Properties.Settings.Default.IsInHouse;

        /// <summary>The folder the launcher runs from; its shipped resources lie under it.</summary>
        public static string ExecutableFolder = AppDomain.CurrentDomain.BaseDirectory;

        private bool initialized;
        
        /// <summary>
        /// Both ServicePointManager settings are process-wide and apply to connections opened after
        /// this point, which is why they are set before any startup work.
        /// </summary>
        public App()
        {
            //NPSDK 관련 더이상 초기화가 필요없고 WebSocketSharp은 .Net 4.6에서는 Tls12를 그냥 사용할수있다.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                       
            //일단은 네셔널게이트웨이 Range가 80에서 숫자3개로 되어있는데 .Net에서는 백로그를 기본적으로 5를쓰고
            //CEF에서 네셔널게이트웨이까지 연결하려면 열개는되어줘야 얼마되지는 않지만 속도차가 있다
            ServicePointManager.DefaultConnectionLimit = DefaultConnectionLimit;

            // Subscribing in the constructor means the handler covers exceptions on the UI
            // dispatcher from the very start of the application.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        public static App Current =>
            (App)Application.Current;

        private void ShowRedistributableAlerts()
        {
            // The auto-run value is rewritten only when it equals the first resource integer; any
            // other value is left as it is.
            if (Core.AutoLauncherRunReader.Invoke() == Core.ResourceReader.ReadInt32(1096))
            {
                Core.AutoLauncherRunWriter.Invoke(Core.ResourceReader.ReadInt32(1100));
            }

            string serviceCode = Core.AppArgsGameIdReader.Invoke();
            // guideUri starts from a default string and is replaced only when the service code is
            // non-empty and equals one of three compared strings; the first match wins and no
            // match keeps the default.
            string guideUri = Core.EmbeddedStrings.ReadString(3517);
            if (!Core.StringIsNullOrEmptyCaller.Invoke(serviceCode))
            {
                if (Core.ServiceCodeEqualsCaller.Call(serviceCode, Core.EmbeddedStrings.ReadString(3592)))
                {
                    guideUri = Core.EmbeddedStrings.ReadString(3603);
                }
                else if (Core.ServiceCodeEqualsCaller.Call(serviceCode, Core.EmbeddedStrings.ReadString(3678)))
                {
                    guideUri = Core.EmbeddedStrings.ReadString(3693);
                }
                else if (Core.ServiceCodeEqualsCaller.Call(serviceCode, Core.EmbeddedStrings.ReadString(3776)))
                {
                    guideUri = Core.EmbeddedStrings.ReadString(3783);
                }
            }

            // The title, message and link text are looked up by member name on the localized text
            // source, while the link target is the guideUri chosen above.
            AlertWindow alert = Core.AlertWindowFactory.Invoke();
            Core.AlertTitleWriter.Call(alert, ReadText(Core.LocalizedTextSourceReader.Invoke(), Core.EmbeddedStrings.ReadString(3868)));
            Core.AlertMessageWriter.Call(alert, ReadText(Core.LocalizedTextSourceReader.Invoke(), Core.EmbeddedStrings.ReadString(3903)));
            Core.AlertHyperlinkTextWriter.Call(alert, ReadText(Core.LocalizedTextSourceReader.Invoke(), Core.EmbeddedStrings.ReadString(3924)));
            Core.AlertHyperlinkUriWriter.Call(alert, guideUri);
            Core.AlertShowDialogCaller.Call(alert);
        }

        private void WriteLauncherSettings()
        {
            string settingsPath;
            // This is a four-way choice: the region test picks the branch, and each branch
            // compares the network with its own resource integer, so the same network value can
            // select differently in each region.
            if (Core.ServiceRegionEqualsCaller.Invoke(ServiceRegions.BRILELIN, Core.ServiceRegionReader.Call(Core.LauncherServiceLocatorReader.Invoke())))
            {
                settingsPath = (int)Core.ServiceNetworkReader.Call(Core.LauncherServiceLocatorReader.Invoke()) == Core.ResourceReader.ReadInt32(1164)
                    ? Core.EmbeddedStrings.ReadString(4048)
                    : Core.EmbeddedStrings.ReadString(3975);
            }
            else
            {
                settingsPath = (int)Core.ServiceNetworkReader.Call(Core.LauncherServiceLocatorReader.Invoke()) == Core.ResourceReader.ReadInt32(1168)
                    ? Core.EmbeddedStrings.ReadString(4194)
                    : Core.EmbeddedStrings.ReadString(4121);
            }

            // The chosen path, the version and the diagnostics info go to one initialization call;
            // the two property calls and the event call come after it, so they run on the
            // initialized instance.
            string version = Core.AppVersionReader.Invoke();
            Core.AppInsightsInitCaller.Invoke(settingsPath, version, BuildDiagnosticsInfo());
            Core.AppInsightsSetPropertyCaller.Invoke(Core.EmbeddedStrings.ReadString(2863), Core.AppArgsServiceRegionReader.Call(Core.AppArgsReader.Invoke()));
            // The region value is passed as it is read, while the network value is turned into a
            // string with ToString.
            Core.AppInsightsSetPropertyCaller.Invoke(Core.EmbeddedStrings.ReadString(2948), Core.AppArgsServiceNetworkReader.Call(Core.AppArgsReader.Invoke()).ToString());
            Core.AppInsightsTrackEventCaller.Invoke(Core.EmbeddedStrings.ReadString(4267));
        }

        private void ShowUpdateAlert()
        {
            AlertWindow alert = Core.AlertWindowFactory.Invoke();
            Core.AlertTitleWriter.Call(alert, ReadText(Core.LocalizedTextSourceReader.Invoke(), Core.EmbeddedStrings.ReadString(4306)));
            Core.AlertMessageWriter.Call(alert, ReadText(Core.LocalizedTextSourceReader.Invoke(), Core.EmbeddedStrings.ReadString(4337)));
            // The splash is closed after the alert is set up but before it is shown.
            CloseSplash();
            Core.AlertShowDialogCaller.Call(alert);
        }

        /// <summary>
        /// ReadText gets the member named memberName from source at run time and converts the
        /// result to string. It uses the dynamic binder with App as the binding context.
        /// </summary>
        private static string ReadText(object source, string memberName)
        {
            // A fresh call site is created on every call and never cached, so each lookup binds
            // again at run time. A member that does not exist fails with a RuntimeBinderException.
            var getMember = CallSite<Func<CallSite, object, object>>.Create(
                Microsoft.CSharp.RuntimeBinder.Binder.GetMember(
                    CSharpBinderFlags.None,
                    memberName,
                    typeof(App),
                    new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
            // The conversion is bound separately, so a member whose value cannot convert to string
            // also fails at run time.
            var toText = CallSite<Func<CallSite, object, string>>.Create(
                Microsoft.CSharp.RuntimeBinder.Binder.Convert(CSharpBinderFlags.None, typeof(string), typeof(App)));
            // The member is read first and its value goes straight into the string conversion.
            return toText.Target(toText, getMember.Target(getMember, source));
        }
    }
}
