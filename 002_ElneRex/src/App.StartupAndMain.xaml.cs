using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Core;
using Fenberia.Controls;
using Fenberia.Controls.Util;
using Fenberia.Data;
using AldeNo;
using ElneRex.Exceptions;
using ElneRex.Helpers;
using ElneRex.Settings;
using GalaSoft.MvvmLight.Threading;

namespace ElneRex
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		#region static

		/// <summary>
		/// API for getting process id for window handle according
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="lpdwProcessId"></param>
		/// <returns></returns>
		[DllImport("user32.dll", SetLastError = true)]
		static extern uint GetWindowThreadProcessId(IntPtr hWnd, out UInt32 lpdwProcessId);


		/// <summary>
		/// Sets the foreground window.
		/// </summary>
		/// <param name="hWnd">The window handle.</param>
		/// <returns>
		/// If the window was brought to the foreground, the return value is true.
		/// If the window was not brought to the foreground, the return value is false.
		/// </returns>
		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// Shows the window.
		/// </summary>
		/// <param name="hWnd">The window handle.</param>
		/// <param name="nCmdShow">
		/// Controls how the window is to be shown. This parameter is ignored the first time an application calls ShowWindow,
		/// if the program that launched the application provides a STARTUPINFO structure.
		/// Otherwise, the first time ShowWindow is called, the value should be the value obtained by the
		/// WinMain function in its nCmdShow parameter. In subsequent calls, this parameter can be one of the following values:
		/// </param>
		/// <returns>
		/// If the window was previously visible, the return value is true.
		/// If the window was previously hidden, the return value is false.
		/// </returns>
		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// Sends a message to the window.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

		#endregion

		protected override async void OnStartup(StartupEventArgs e)
		{
			GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			AppArgs.Instance.Parse(e);
			ServiceRegion region = new ServiceRegion { Id = AppArgs.Instance.ServiceRegion };
			ShowSplash(region);
			ConfigureCefSharp();
			LauncherService.Instance.ServiceRegion = region;
			LauncherService.Instance.ServerMode = AppArgs.Instance.ServiceNetwork;
			// The settings are written through the container's locator, so it is configured first.
			new Bootstrapper().ConfigureDependency();
			WriteLauncherSettings();

			string version = GetVersionString();
			Logger.Instance.Info(EmbeddedStrings.Lookup(39917) + version);
			string platform = Environment.Is64BitOperatingSystem
				? EmbeddedStrings.Lookup(39944)
				: EmbeddedStrings.Lookup(5419);
			Logger.Instance.Info(EmbeddedStrings.Lookup(39951) + platform);
			Logger.Instance.Info(EmbeddedStrings.Lookup(39988) + Environment.OSVersion.VersionString);

			if (!CheckStartupPrerequisites())
			{
				MessageBox.Show(EmbeddedStrings.Lookup(40017));
				Current.Shutdown();
				return;
			}

			var backgroundImage = Resources[EmbeddedStrings.Lookup(40062)] as DynamicImageResource;
			if (backgroundImage != null)
				backgroundImage.Init(AppArgs.Instance.ServiceRegion);

			var mainFont = Resources[EmbeddedStrings.Lookup(40077)] as DynamicResource;
			if (mainFont != null)
				mainFont.ChangeResource(AppSettings.Locale.TwoLetterISOLanguageName);

			if (!AppArgs.Instance.AllowMultiLauncher)
			{
				if (LauncherPresence.Exists())
				{
					ShowUpdateAlert();
					Process current = Process.GetCurrentProcess();
					Process existing = Process.GetProcesses()
						.Where(p => p.Id != current.Id && string.Equals(p.ProcessName, current.ProcessName, StringComparison.OrdinalIgnoreCase))
						.FirstOrDefault();
					if (existing != null)
					{
						ShowWindow(existing.MainWindowHandle, 9);
						SetForegroundWindow(existing.MainWindowHandle);
						IntPtr hWnd = WindowFinder.FindWindows(EmbeddedStrings.Lookup(7432)).FirstOrDefault(h =>
						{
							uint processId;
							GetWindowThreadProcessId(h, out processId);
							return processId != 0u && existing.Id == processId;
						});
						SendMessage(hWnd, 0x0112, 0xF120, IntPtr.Zero);
						Logger.Instance.Info(EmbeddedStrings.Lookup(40086));
						MessageBox.Show(EmbeddedStrings.Lookup(40086));
						Current.Shutdown();
						return;
					}
				}
				else if (Process.GetProcessesByName("SelfUpdater").Any())
				{
					ShowUpdateAlert();
					Logger.Instance.Info(EmbeddedStrings.Lookup(40127));
					MessageBox.Show(EmbeddedStrings.Lookup(40127));
					Current.Shutdown();
					return;
				}
				else if (!LauncherPresence.Register())
				{
					Logger.Instance.Error(EmbeddedStrings.Lookup(40172));
					MessageBox.Show(EmbeddedStrings.Lookup(40243));
					Current.Shutdown();
					return;
				}
			}

			LauncherService.Instance.SessionChanged += ReportExceptionOnDispatcher;
			Logger.Instance.CanWriteDebug = LauncherService.Instance.ServerMode != ServiceNetworks.Real;
			Logger.Instance.Info(EmbeddedStrings.Lookup(40264));
			InitializeAsync();
		}

		/// <summary>
		/// Reads texts in the saved language and opens the sign-in window, which closes the splash.
		/// </summary>
		private async void InitializeAsync()
		{
			// The launcher's maintenance check, then its self update, before anything else opens.
			var maintenance = await ((ElneRex.ViewModels.LauncherServiceLocator)CommonServiceLocator.ServiceLocator.Current.GetInstance<ElneRex.ViewModels.ILauncherServiceProvider>()).GetLauncherMaintenanceResult();
			if (maintenance != null && maintenance.maintenanceStatus == Fenberia.Data.Models.NPData.PolicyMaintenanceStatus.NPPolicyMaintenance)
			{
				await PopupHelper.ShowAlertAsync(LocalizationManager.GetString("COMMON_INFORMATION"), LocalizationManager.GetString("MaintenanceMessage"));
				Current.Shutdown();
				return;
			}
			if (AppArgs.Instance.SelfUpdate && !AppArgs.Instance.SkipSelfUpdateOnStartup)
			{
				var selfUpdateHandler = new GameUpdateService.Updaters.US4SelfUpdateHandler(Launcher.Instance, AppArgs.Instance.LUpdateAddress, null);
				bool needUpdate = await Task.Run(() => ElneRex.Models.SelfUpdateChecker.NeedSelfupdate(selfUpdateHandler, Launcher.Instance));
				LauncherManager.Instance.SetSelfUpdateRequired(needUpdate);
				if (needUpdate)
					await ElneRex.Models.SelfUpdateChecker.ExecuteSelfUpdate(selfUpdateHandler, needUpdate);
				// The SelfUpdater was started and the launcher is ending.
				if (Dispatcher.HasShutdownStarted)
					return;
			}
			NcStreamerRemoteManager.Instance.StartRemoteConnectionCheckTimer();
			DynamicResource.Instance.ChangeResource(AppSettings.Locale.TwoLetterISOLanguageName);
			LocalizationManager.Strings.ChangeLanguage(AppSettings.Locale.TwoLetterISOLanguageName);
			NavigateView(ConstHelper.LOGIN_VIEW_NAME);
		}

		/// <summary>
		/// A session failure raised off the UI thread is thrown again on the dispatcher, where
		/// App_DispatcherUnhandledException reports it.
		/// </summary>
		private void ReportExceptionOnDispatcher(object sender, Exception e)
		{
			Dispatcher.BeginInvoke(new Action(() => { throw new LauncherUnhandledException(e.Message, e); }));
		}

		private void ChooseAndRunUpdate()
		{
			string updaterName = UpdateSettings.UpdaterName;
			string updater = EmbeddedStrings.Lookup(6233);
			if (!string.IsNullOrEmpty(updaterName))
			{
				if (string.Equals(updaterName, EmbeddedStrings.Lookup(6429)))
					updater = EmbeddedStrings.Lookup(6436);
				else if (string.Equals(updaterName, EmbeddedStrings.Lookup(6537)))
					updater = EmbeddedStrings.Lookup(6546);
			}
			Task updateTask = UpdateRunner.RunAsync(updater);
		}

		///<summary>
		///InitializeComponent
		///</summary>
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			Activated += App_Activated;
			Deactivated += App_Deactivated;
			System.Uri resourceLocater = new System.Uri("/QuavaVel;component/app.xaml", System.UriKind.Relative);

			#line 1 "..\..\..\App.xaml"
			System.Windows.Application.LoadComponent(this, resourceLocater);
			#line default
			#line hidden
		}

		/// <summary>
		/// program entry
		/// </summary>
		[System.STAThreadAttribute()]
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public static void Main()
		{
			App app = new App();
			app.InitializeComponent();
			app.Run();
		}
	}
}
