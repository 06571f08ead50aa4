/*
 * Starts the updater application. Command-line arguments are parsed first because the later steps
 * read the region, network, locale and update path from them. Those later steps configure
 * telemetry, load region images and locale strings, and register the windows with SimpleIoc. A
 * dialog is then resolved, its view model is started with the update path, and it becomes the main
 * window. Both the crash handler and the normal exit record a page view and flush telemetry before
 * the process goes away.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Controls.Util;
using Fenberia.Infrastructure;
using GameUpdateService;
using GalaSoft.MvvmLight.Messaging;
using AldeNo;
using SelfUpdater.Settings;
using SelfUpdater.ViewModel;
using CommonServiceLocator;

namespace SelfUpdater
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Fallback that GetVersionString returns when the executable's file version cannot be
        /// read.
        /// </summary>
        public const string DefaultVesion = "2.0.0";
        public static bool ErrorPopupOpened;

        public App()
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Unhandled UI-thread exceptions are logged locally and reported, then flushed so the
            // report is sent before the process may end.
            AppInsights.TrackPageView("Crash");
            Logger.Instance.Error(e.Exception);
            AppInsights.TrackException(e.Exception);
            AppInsights.Flush();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Logger.Instance.Info("Start SelfUpdater App");

            // This must run before InitializeAppInsights and the resource setup below, because
            // both read values it parses.
            AppArgs.Instance.Parse(e);

            // 註冊AppInsights
            InitializeAppInsights();

            (Resources["DImgRes"] as DynamicImageResource)?.Init(AppArgs.Instance.ServiceRegion);
            DynamicResource.Instance?.ChangeResource(AppArgs.Instance.Locale);

            // Using Service Locator Pattern
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // Passing false registers each type without creating an instance at registration time.
            SimpleIoc.Default.Register<SelfUpdaterDialog>(false);
            SimpleIoc.Default.Register<AlertWindow>(false);
            SimpleIoc.Default.Register<ErrorControl>(false);
            SimpleIoc.Default.Register<PopupNonTopmost>(false);

            // 開啟主視窗
            var window = ServiceLocator.Current.GetInstance<SelfUpdaterDialog>(Guid.NewGuid().ToString());
            (window.DataContext as SelfUpdaterViewModel)?.Start(AppArgs.Instance.UpdatePath);
            // The dialog is resolved under a fresh GUID key, so SimpleIoc builds a new instance
            // instead of returning a cached default one. Its view model is started before the
            // window is shown.
            window.Show();

            Current.MainWindow = window;
        }

        private void InitializeAppInsights()
        {
            string instrumentationKey;
            // ToUpper makes the region match case-insensitive, so "brilelin" also matches. Region
            // and network together select one of four keys.
            if (AppArgs.Instance.ServiceRegion.ToUpper() == "BRILELIN")
            {
                instrumentationKey = AppArgs.Instance.ServiceNetwork == ServiceNetworks.Test
                    ? "<APPINSIGHTS_KEY_BRILELIN_TEST>"
                    : "<APPINSIGHTS_KEY_BRILELIN_LIVE>";
            }
            else
            {
                instrumentationKey = AppArgs.Instance.ServiceNetwork == ServiceNetworks.Test
                    ? "<APPINSIGHTS_KEY_TEST>"
                    : "<APPINSIGHTS_KEY_LIVE>";
            }
            AppInsights.Init(instrumentationKey, GetVersionString());
            AppInsights.SetCustomProperty("ServiceRegion", AppArgs.Instance.ServiceRegion);
            AppInsights.SetCustomProperty("ServiceNetwork", AppArgs.Instance.ServiceNetwork.ToString());
            // 這個是SelfUpdater開啟
            AppInsights.TrackPageView("SelfUpdater Startup");
        }

        public static string GetVersionString()
        {
            string versionString = "";
            try
            {
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                versionString = $"{fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart}.{fileVersionInfo.FileBuildPart}.{fileVersionInfo.FilePrivatePart}";
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return DefaultVesion;
            }
            return versionString;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Logger.Instance.Info("Exit normally");
            AppInsights.TrackPageView("Exit normally");
            // Flushing sends the queued exit telemetry before shutdown.
            AppInsights.Flush();
        }
    }
}
