/*
 * Prepares the main window's startup state and handles the start command. Setup reads the saved
 * launcher settings for the notice flag and background, loads game groups through the service
 * locator and the region controller, passes them to the running-game manager, selects a group, and
 * subscribes to each game updater's events. Starting checks the user profile and the OS version
 * before launching the selected game, and logs and reports launch failures.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Microsoft.CSharp.RuntimeBinder;
using AldeNo;
using ElneRex.Helpers;
using Fenberia.Controls;

namespace ElneRex.ViewModels
{
	public partial class MainWindowViewModel : LauncherViewModelBase
	{
		#region SetupAppAsync

		public async Task SetupAppAsync( )
		{
			try {
				launcher = Properties.Settings.Default.Launcher;
				if (launcher != null) {
					// HasNotice is true when the notice's emptiness matches the resource flag:
					// with a nonzero flag, an empty notice gives true.
					HasNotice = string.IsNullOrEmpty( launcher.Notice ) == (ResourceReader.ReadInt32( 13404 ) != 0);
					MainBackgroundImage = launcher.Theme?.BackgroundUrl;
				}
				// The locator loads the games and gives them their updaters; the region controller
				// picks the groups of the region the account's roles may see.
				await LauncherServiceLocatorReader.Invoke( ).GetGameGroupAsync( ResourceReader.ReadInt32( 13408 ) != 0, null );
				GameGroups = await GetService<ElneRex.ServiceRegionControllers.IServiceRegionController>( ).ReloadGameGroupAsync( );
				// Runs after ReloadGameGroupAsync, since it needs the loaded groups.
				GameRunningManager.Instance.Init( GameGroups, gameActivitySubscriber.Logger );

				var lastGameName = Properties.Settings.Default.LastGameName;
				if (!string.IsNullOrEmpty( lastGameName )) {
					// Picks the group that holds the last played game, otherwise the first group,
					// or null when there are no groups.
					SelectedGameGroup = GameGroups.FirstOrDefault( group => group.Games.Any( game => game.GameName == lastGameName ) )
						?? GameGroups.FirstOrDefault( );
				} else {
					// With no saved name, picks the first group that has a game with HideFlag 0.
					SelectedGameGroup = GameGroups.FirstOrDefault( group => group.Games.Any( game => game.HideFlag == 0 ) )
						?? GameGroups.FirstOrDefault( );
				}

				foreach (var group in GameGroups) {
					foreach (Game game in group.Games) {
						// Removing before adding keeps one subscription per handler if setup runs
						// again on the same updater objects.
						game.Updater.ErrorDataEvent -= OnErrorReported;
						game.Updater.ErrorDataEvent += OnErrorReported;
						game.Updater.GameInstallCompleted -= OnGameSelected;
						game.Updater.GameInstallCompleted += OnGameSelected;
					}
				}
			}
			catch (Exception ex)
			{
				// A failure stops setup at that step, so later steps such as the event wiring are
				// skipped.
				Logger.Instance.Error( ex );
			}
		}

		private bool hasNotice;
		public bool HasNotice
		{
			get => hasNotice;
			set => Set( () => HasNotice, ref hasNotice, value );
		}

		#endregion
		private async void OnStart( object param )
		{
			if (!await CheckUserProfileAsync( ))
				return;

			// If the OS major version is below the configured minimum, a message is shown and the
			// start is cancelled.
			if (Environment.OSVersion.Version.Major < ResourceReader.ReadInt32( 13320 )) {
				// The message text is read from LocalizationManager.Strings by a member name resolved at
				// run time, then converted to a string.
				var getText = CallSite<Func<CallSite, object, object>>.Create(
					Binder.GetMember( CSharpBinderFlags.None, EmbeddedStrings.ReadString( 44999 ), typeof( MainWindowViewModel ),
						new[] { CSharpArgumentInfo.Create( CSharpArgumentInfoFlags.None, null ) } ) );
				var toString = CallSite<Func<CallSite, object, string>>.Create(
					Binder.Convert( CSharpBinderFlags.ConvertExplicit, typeof( string ), typeof( MainWindowViewModel ) ) );
				string message = toString.Target( toString, getText.Target( getText, LocalizationManager.Strings ) );
				await ConfirmWindow.ShowAsync( message, "", "", "" );
				return;
			}

			try
			{
				OnStartGame( SelectedGame );
			}
			catch (Exception ex) {
				Logger.Instance.Error( ex );
				await PopupHelper.ShowLauncherErrorAsync( (NCLauncherError)ResourceReader.ReadInt32( 13364 ), string.Empty,
					ResourceReader.ReadInt32( 13368 ) != 0, null );
			}
			// Runs after a launch or a handled failure, but not after the early returns.
			Fenberia.Infrastructure.AppInsights.Flush( );
		}
	}
}
