/*
 * Handles tray-icon teardown, update prompts on game selection, error popups and browser
 * frame-load results for the main window view model. Selecting a game either starts its update or
 * builds an ErrorData for ShowError. Reported errors also go to ShowError unless the L1 handler
 * claims them first. Frame-load results set the loading, error-text and refresh-button flags the
 * view binds to, and Cleanup unregisters messages, detaches the tray icon and disposes the
 * browser.
 */
namespace ElneRex.ViewModels
{
	using CefSharp;
	using Core;
	using Fenberia.Data;
	using Fenberia.Data.Models;
	using ElneRex.Helpers;
	using System.Linq;
	using System.Windows;
	using ElneRex.Controls;
	using ElneRex.Settings;

	public partial class MainWindowViewModel : LauncherViewModelBase
	{
		/// <summary>
		/// Unhooks the click handlers of the first two tray menu entries by position (0 exit, 1
		/// auto-start) and the double-click handler, then disposes the icon.
		/// </summary>
		private void DetachTrayMenu()
		{
			// Remove Event.
			if (trayIcon == null)
			{
				return;
			}

			using (var menuList = trayIcon
				.ContextMenuStrip.Items
				.Cast<System.Windows.Forms.ToolStripMenuItem>()
				.GetEnumerator())
			{
				while (menuList.MoveNext())
				{
					var item = menuList.Current;
					if (trayIcon.ContextMenuStrip.Items.IndexOf(item) == 0)
					{
						item.Click -= OnExitMenuClick;
					}

					if (trayIcon.ContextMenuStrip.Items.IndexOf(item) == 1)
					{
						item.Click -= OnAutoStartClick;
					}
				}
			}

			trayIcon.DoubleClick -= OnTrayIconClick;

			trayIcon.Dispose();
			// With the field cleared, a repeated call returns at the null check.
			trayIcon = null;
		}

		private void OnGameSelected(object sender, Fenberia.Data.Game e)
		{
			if (e == null)
			{
				return;
			}

			// Games marked WebUpdating are skipped, so neither a prompt nor an update starts here.
			if (IsEnabledSendServerStatus(e.GetCode()))
			{
				return;
			}

			if (sender is IGameUpdater game && game.Status == UpdaterStatus.UpdateNeeded)
			{
				// A nonzero AutoUpdate starts the update without awaiting it; otherwise the user
				// gets an alert built from the selected game.
				if (AppSettings.AutoUpdate != 0)
				{
					game.UpdateGameAsync();
					return;
				}

				var error = new ErrorData();
				error.ErrorType = EmbeddedStrings.ReadString(11327);
				error.Game = e;
				error.Type = (ErrorType)ResourceReader.ReadInt32(3184);

				ShowError(error);
			}
		}

		/// <summary>
		/// The L1 handler runs through the dispatcher, and a true result means it dealt with the
		/// error, so no generic alert follows.
		/// </summary>
		private async void OnErrorReported(object sender, ErrorData e)
		{
			// An L1 update that lost its update server gets its own notice.
			if (e?.ExceptionInfo is GameUpdateService.Updaters.Lineage1.Exceptions.L1UpdateException l1Error
				&& await Application.Current.Dispatcher.Invoke(() => HandleL1UpdateExceptionAsync(l1Error)))
				return;
			ShowError(e);
		}

		private void ShowError(ErrorData e)
		{
			if (e == null)
			{
				// A null error still opens an alert, with empty text and without going through the
				// dispatcher.
				_ = PopupHelper.OpenAlertWindowAsync(string.Empty, title: "er13044");
				return;
			}

			// Invoke puts the popup on the UI thread; the returned task is discarded, so the alert
			// is not awaited.
			Application.Current.Dispatcher.Invoke(() =>
			{
				_ = PopupHelper.OpenAlertWindowAsync(e.ErrorDetailMsg, title: e.ErrorType);
			});
		}

		private void UpdateMargin(string strTargetUrl)
		{
			// The first non-external menu decides the margin: any other URL gets the sub-page
			// margin, while its own URL or having no such menu gets the home margin.
			var firstMenu = GameMenuItems?.FirstOrDefault(IsMenuItemEnabled);
			var deffaultWebMargin = firstMenu != null && firstMenu.Url != strTargetUrl
				? MarginForSubPage
				: MarginForHome;

			BrowserMargin = deffaultWebMargin;
		}

		private void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
		{
			// Only finished loads are evaluated; a result that arrives while loading continues is
			// just logged.
			if (!e.Browser.IsLoading)
			{
				if (e.Url != startPageUrl)
				{
					// On a page other than the start page, this status marks the navigation entry
					// loaded and resets state, skipping error display.
					if (e.HttpStatusCode == ResourceReader.ReadInt32(3204))
					{
						ApplyFrameUrl(e);
						ResetState();
						IsLoading = ResourceReader.ReadInt32(3208) != 0;
						return;
					}
				}

				// These three statuses, 0 among them, end handling with no log or error display.
				if (e.HttpStatusCode == ResourceReader.ReadInt32(3212) || e.HttpStatusCode == 0 || e.HttpStatusCode == ResourceReader.ReadInt32(3216))
				{
					return;
				}

				LogService.WriteLog(string.Format(EmbeddedStrings.ReadString(11377), e.Url, e.HttpStatusCode));
				BrowserLoadErrorTooltipText = string.Format(EmbeddedStrings.ReadString(11440), e.HttpStatusCode);

				if (e.HttpStatusCode == ResourceReader.ReadInt32(3220) || e.HttpStatusCode == ResourceReader.ReadInt32(3224))
				{
					// For the two statuses above, an empty or blank URL is not shown as an error.
					if (IsIgnorableLoadError(e.HttpStatusCode, e.Url))
					{
						return;
					}

					ShowErrorRefreshButton = ResourceReader.ReadInt32(3228) != 0;
					backgroundImageSource = e.Url;
				}
				else
				{
					ShowErrorRefreshButton = ResourceReader.ReadInt32(3232) != 0;
				}

				ShowErrorText = ResourceReader.ReadInt32(3236) != 0;
				IsLoading = ResourceReader.ReadInt32(3240) != 0;
				return;
			}

			LogService.WriteLog(string.Format(EmbeddedStrings.ReadString(11481), e.Url, e.HttpStatusCode));
		}

		private void ApplyFrameUrl(FrameLoadEndEventArgs e)
		{
			if (e.Url == null)
			{
				return;
			}

			var navigationUrl = WebBrowser.GetNavigationUrl(e.Url);
			if (navigationUrl != null)
			{
				navigationUrl.IsLoaded = ResourceReader.ReadInt32(3244) != 0;
			}

			WebBrowser.UpdateNavigationState();
		}

		private void InitializeViewState()
		{
			// SelectedGameMenuItem becomes the first menu only if hasSubMenu was already set
			// before this call; the flag is overwritten afterwards.
			GameMenuItems = SelectedGameGroup.Game.MenuItems.ToList();

			if (hasSubMenu)
			{
				SelectedGameMenuItem = GameMenuItems.FirstOrDefault();
			}

			HasMultipleMenus = GameMenuItems.Count > ResourceReader.ReadInt32(3256);
			hasSubMenu = ResourceReader.ReadInt32(3260) != 0;
		}

		public override void Cleanup()
		{
			MessengerInstance.Unregister<string>(this);

			DetachTrayMenu();

			if (WebBrowser != null)
			{
				WebBrowser.Dispose();
			}
		}

		private bool isLoading;
		public bool IsLoading
		{
			get => isLoading;
			set => Set(() => IsLoading, ref isLoading, value);
		}

		private bool hasMultipleMenus;
		public bool HasMultipleMenus
		{
			get => hasMultipleMenus;
			set => Set(() => HasMultipleMenus, ref hasMultipleMenus, value);
		}

		/// <summary>Games whose update state the server reports (web updating) are not prompted here.</summary>
		private bool IsEnabledSendServerStatus(string gameCode)
		{
			// Comparing with true turns a null GameGroups into false.
			return GameGroups?.SelectMany(g => g.Games).Any(g => g.GetCode() == gameCode && g.WebUpdating) == true;
		}

		/// <summary>A menu the browser shows inside the launcher (not opened outside).</summary>
		private static bool IsMenuItemEnabled(MenuItem item)
		{
			return !item.IsMenuExternal;
		}

		/// <summary>An error on a blank page (nothing was asked for) is not shown.</summary>
		private static bool IsIgnorableLoadError(int httpStatusCode, string url)
		{
			return NavigationWebBrowser.IsEmptyOrBlank(url);
		}
	}
}
