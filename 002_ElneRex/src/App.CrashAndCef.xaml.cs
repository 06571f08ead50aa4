/*
 * Manages the launcher's startup and crash handling and sets up the embedded Chromium browser. It
 * shows and closes a single shared splash window and switches the main window between the main and
 * sign-in views. At startup it checks an install folder named in app.config. On an unhandled
 * dispatcher exception it shows a dialog, stops the game agent, flushes telemetry, clears browser
 * cookies and exits. ConfigureCefSharp sets the cache path, user agent, command-line switches and
 * two custom URL schemes before initialising CefSharp once per process.
 */
using CefSharp;
using CefSharp.WinForms;
using GalaSoft.MvvmLight.Ioc;
using Fenberia.Data;
using ElneRex.Dialogs;
using ElneRex.Helpers;
using ElneRex.Models.MPlayer;
using ElneRex.Views;
using AldeNo;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.CefHandlers;
using ElneRex.MPlayerAgent;
using Fenberia.Infrastructure;
using System;
using System.Configuration;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;

namespace ElneRex
{
    public partial class App : Application
    {
        /// <summary>
        /// The one splash instance shared by ShowSplash, CloseSplash and NavigateView; null means
        /// no splash is open.
        /// </summary>
        private static SplashWindow _SplashWindow = null;

        /// <summary>
        /// An existing splash is reused, so region only matters on the first call after a close; a
        /// later call with another region shows the old window.
        /// </summary>
        private void ShowSplash(ServiceRegion region)
        {
            Logger.Instance.Debug("Show splash window.");
            if (_SplashWindow == null)
            {
                _SplashWindow = new SplashWindow(region);
            }
            _SplashWindow.Show();
        }

        /// <summary>
        /// Resetting the field to null after Close lets a later ShowSplash build a new window
        /// rather than reuse a closed one.
        /// </summary>
        private static void CloseSplash()
        {
            Logger.Instance.Debug("Close splash window.");
            if (App._SplashWindow != null)
            {
                _SplashWindow.Close();
                _SplashWindow = null;
            }
        }

        /// <summary>
        /// An empty name returns before the splash is closed. An unknown name sets MainWindow to
        /// null, still closes the splash and shows nothing.
        /// </summary>
        public static void NavigateView(string viewName)
        {
            Logger.Instance.Info(viewName);
            if (string.IsNullOrEmpty(viewName))
                return;

            Window newWindow = null;
            if (viewName == ConstHelper.MAIN_VIEW_NAME)
            {
                // A fresh Guid key makes SimpleIoc hand out a separate keyed instance on each
                // navigation rather than the shared default one.
                newWindow = SimpleIoc.Default.GetInstance<MainWindow>(Guid.NewGuid().ToString());
            }
            else if (viewName == ConstHelper.LOGIN_VIEW_NAME)
            {
                newWindow = SimpleIoc.Default.GetInstance<SignInWindow>(Guid.NewGuid().ToString());
            }

            Application.Current.MainWindow = newWindow;

            CloseSplash();
            if (newWindow != null)
            {
                newWindow.Show();
            }
        }

        /// <summary>
        /// Returns false only when the configured folder exists, the exe config file is found, and
        /// the launcher file is missing from that folder. A missing folder means self-install mode
        /// and returns true.
        /// </summary>
        private static bool CheckStartupPrerequisites()
        {
            // 농장에 대한 별도 설치 경로를 app.config 에서 읽어옴
            string keyPathToInstall = ConfigurationManager.AppSettings[ConstHelper.FARM_INSTALL_LOCATION];
            bool isFarmInstall = true;

            if (!Directory.Exists(keyPathToInstall))
            {
                isFarmInstall = false;
            }
            else
            {
                try
                {
                    // If the exe config cannot be opened, or has no file, the launcher treats
                    // itself as not installed in the configured folder.
                    var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    if (!config.HasFile)
                    {
                        isFarmInstall = false;
                    }
                }
                catch (ConfigurationErrorsException ex)
                {
                    Logger.Instance.Error(ex);
                    isFarmInstall = false;
                }
            }

            if (isFarmInstall)
            {
                // 만약에 지정한 경로에 없다면
                if (!File.Exists(Path.Combine(keyPathToInstall, ConstHelper.FARM_LAUNCHER_FILE_NAME)))
                {
                    Logger.Instance.Info("Can not find farm installed path. Launcher has moved to user self install mode.");

                    MessageBoxResult result = MessageBox.Show((string)LocalizationManager.Strings.msg_already_closed);

                    return false;
                }
                Logger.Instance.Info("Launcher has confirmed the farm installed registry status. Luncher has been started in farm mode.");
            }

            return true;
        }

        /// <summary>
        /// Both branches set hasBeenHandled, so once cleanup finishes this handler ends the process
        /// with exit code 0.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Instance.Info("App_DispatcherUnhandledException:");
            Logger.Instance.Error(e.Exception);

            AppInsights.TrackEvent(string.Format("UnhandledException: {0}", e.Exception), null);
            // The crash code is stored before any dialog blocks, so the agent state already
            // records the crash while the dialog is open.
            MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.LauncherCrash;

            bool hasBeenHandled = false;
            if (this.IsRecoverableException(e.Exception))
            {
                hasBeenHandled = true;
                Logger.Instance.Info("The game timeout exception has been occured.");

                var unhandled = new UnhandledExceptionWindow();
                unhandled.Message = "The game could not be started.";

                var result = unhandled.ShowDialog();
                // The support page opens in the default browser only if a network interface
                // reports as available.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    Process process = Process.Start("https://support.example/");
                }
            }
            else
            {
                hasBeenHandled = true;
                string message = "";
                if (e.Exception != null)
                {
                    // The exception type, message and stack trace are concatenated with no
                    // separators between them.
                    StringBuilder sb = new StringBuilder();
                    sb.Append(e.Exception.GetType().ToString());
                    sb.Append(e.Exception.Message);
                    if (!string.IsNullOrEmpty(e.Exception.StackTrace))
                    {
                        sb.Append(e.Exception.StackTrace);
                    }
                    message = sb.ToString();
                }
                string version = string.Empty;
                // If GetVersionString throws, the localised default version text is shown instead,
                // so the dialog still opens.
                try
                {
                    version = GetVersionString();
                }
                catch (Exception)
                {
                    version = (string)LocalizationManager.Strings.default_version;
                }
                var unhandled = new UnhandledExceptionWindow();
                unhandled.Message = version;
                unhandled.Desc = message;

                var result = unhandled.ShowDialog();

                CloseSplash();
            }

            // 에러 발생했으므로 프로세스를 정리해준다.
            MPlayerAgentManager.Instance.ExitAgent();
            // Telemetry is flushed here because System.Environment.Exit follows, and events not
            // yet sent would otherwise be lost.
            AppInsights.Flush();
            // The null-conditional call skips cookie deletion when no global cookie manager is
            // returned.
            Cef.GetGlobalCookieManager()?.DeleteCookies();

            if (hasBeenHandled)
            {
                // 더 처리할게 없다면 프로세스를 종료하라.
                Logger.Instance.Debug("Exit the process.");
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Returns true only when all checks pass: the exception is a FileLoadException with a
        /// non-empty message, a game start is in progress, and the message contains the given text.
        /// Otherwise it returns false, and the handler shows the generic version and stack-trace
        /// dialog.
        /// </summary>
        private bool IsRecoverableException(System.Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            if (!(ex is FileLoadException))
            {
                return false;
            }

            if (string.IsNullOrEmpty(ex.Message))
            {
                return false;
            }

            if (!MPlayerAgentManager.Instance.StartGameProcess.IsProcessing)
            {
                return false;
            }

            if (ex.Message.Contains("유저어웨"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the string used as the browser user agent. For example, OS version 10.0 on a
        /// 64-bit system with Chromium version V gives "Launcher (Windows NT 10.0; 64bit)
        /// Chromium/V Launcher".
        /// </summary>
        private string BuildDiagnosticsInfo()
        {
            string chromiumVersion = Cef.ChromiumVersion;
            string platform = Environment.Is64BitOperatingSystem ? "64bit" : "32bit";
            string osVersion = string.Format("{0}.{1}", (object)Environment.OSVersion.Version.Major, (object)Environment.OSVersion.Version.Minor);

            return string.Concat(new string[]
            {
                "Launcher (Windows NT ",
                osVersion,
                "; ",
                platform,
                ") Chromium/",
                chromiumVersion,
                " Launcher"
            });
        }

        private void ConfigureCefSharp()
        {
            CefSettings settings = new CefSettings();
            settings.CachePath = CefHelper.GetCefCachePath();
            settings.UserAgent = BuildDiagnosticsInfo();

            settings.CefCommandLineArgs.Add("custom-switch-1", "custom-switch-1");
            settings.CefCommandLineArgs.Add("custom-switch-2", "custom-switch-2");

            // The chained assignment stores the prefix in the factory's static CustomScheme and
            // also uses it as the registered scheme name, so both hold the same value.
            var syhtScheme = new CefCustomScheme()
            {
                SchemeName = AuthenticatorSchemeHandlerFactory.CustomScheme = ConstHelper.CommunityEventLinkPrefix,
                SchemeHandlerFactory = new AuthenticatorSchemeHandlerFactory(Messenger.Default)
            };
            settings.RegisterScheme(syhtScheme);

            // Same pattern as above: the sign-up factory's static scheme and the registered name
            // are both set to the XLink prefix.
            var xlinkScheme = new CefCustomScheme()
            {
                SchemeName = SignUpSchemeHandlerFactory.CustomScheme = ConstHelper.XLinkPrefix,
                SchemeHandlerFactory = new SignUpSchemeHandlerFactory(Messenger.Default)
            };
            settings.RegisterScheme(xlinkScheme);

            Logger.Instance.Info(string.Format("CefSharp user agent: {0}", settings.UserAgent));
            AppInsights.Flush();

            // CefSharp can be initialised only once per process, so the guard skips a repeat call;
            // the returned success flag is not checked.
            if (!Cef.IsInitialized)
            {
                //Perform dependency check to make sure all relevant resources are in our output directory.
                bool initialized = Cef.Initialize(settings, performDependencyCheck: true, browserProcessHandler: null);
            }
        }
    }
}
