/*
 * Holds the progress-area view model's command wiring and the updater-state handling that drives
 * its main button and flags. RegisterMessages subscribes to messenger messages and creates the
 * commands, so command properties are only usable after it runs. Install, update and file-check
 * commands queue GameWork items through the game work manager, and install first passes
 * ConfirmInstallAsync. Pause, resume, cancel and launch go to the same manager by the current
 * updater's game id. SelectDefaultGame builds the server list from SelectedGameGroup, which must
 * be non-null, and picks one by region.
 */
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight.Command;
using ElneRex.Helpers;
using AldeNo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElneRex.ViewModels
{
	public partial class ProgressAreaViewModel : LauncherViewModelBase
	{
		/// <summary>
		/// Example: status End with startable true gives StartGame, and End with startable false
		/// gives None; both isLinux branches assign StartGame.
		/// </summary>
		private Enums.MainGameButtonStatus GetMainGameButtonStatus(UpdaterStatus status, bool startable, bool isLinux)
		{
			// Only the End, Interrupted and NoRepair states can enable the button; every other
			// state returns None before startable is checked.
			if (status != UpdaterStatus.End && status != UpdaterStatus.Interrupted && status != UpdaterStatus.NoRepair)
			{
				return Enums.MainGameButtonStatus.None;
			}
			// Stays None in those three states unless the game is startable.
			Enums.MainGameButtonStatus mainGameButtonStatus = Enums.MainGameButtonStatus.None;
			if (startable)
			{
				if (isLinux)
				{
					mainGameButtonStatus = Enums.MainGameButtonStatus.StartGame;
				}
				else
				{
					mainGameButtonStatus = Enums.MainGameButtonStatus.StartGame;
				}
			}
			// Only calls that pass the first state check reach this log line, so early returns log
			// nothing.
			Logger.Instance.Error(string.Format("获取主按钮状态 -> " + "UpdaterStatus {0} Startable {1} IsLinux {2} GameBtnStatus {3}", new object[]
			{
				status,
				startable,
				isLinux,
				mainGameButtonStatus
			}));
			return mainGameButtonStatus;
		}

		private void OnProgressChanged(object sender, UpdaterProgressArgs e)
		{
			// The formatter is built from each event's arguments, so its output can change from
			// one event to the next.
			Func<double, string> formatSpeed = this.gameProgressPresenter.GetDisplayTextConverter(e);
			// Progress and speed go through the same formatter built from this event, so they share one
			// unit.
			this.ProgressText = string.Format("{0} {1}", formatSpeed(this.GameUpdater.Progress), formatSpeed(this.GameUpdater.DownloadSpeed));
		}

		private void RefreshCurrentGame()
		{
			// With no selected group or no selected game, both status texts keep their previous
			// values.
			Game game = this.SelectedGameGroup?.SelectedGame;
			if (game == null)
			{
				return;
			}
			// The view model's message and the game's own status text are both derived from the
			// same updater status.
			this.StatusMessage = GameWorkManager.Instance.GetStatusText(game.GameName, game.Updater.Status);
			game.StatusText = GameWorkManager.Instance.GetStatusText(game.GameId, game.Updater.Status);
		}

		/// <summary>
		/// Gives the same three false values as the default branch of ApplySubStatus.
		/// </summary>
		private void ResetActionFlags()
		{
			this.IsFullReinstallation = false;
			this.IsEnableMainBtn = false;
			this.IsEqualGameStatus = false;
		}

		/// <summary>
		/// Only PreDeleteRetry, PostDelete, PreInstall and PrepareInstall turn all three flags on;
		/// PreDelete, Deleting and every other sub-status turn them all off. Example: PostDelete
		/// enables the main button, while Deleting disables it.
		/// </summary>
		private void ApplySubStatus(UpdaterSubStatus subStatus)
		{
			Logger.Instance.Error(subStatus.ToString());
			switch (subStatus)
			{
			case UpdaterSubStatus.PreDelete:
				this.IsEnableMainBtn = false;
				this.IsFullReinstallation = false;
				this.IsEqualGameStatus = false;
				return;
			case UpdaterSubStatus.Deleting:
				this.IsEnableMainBtn = false;
				this.IsFullReinstallation = false;
				this.IsEqualGameStatus = false;
				return;
			case UpdaterSubStatus.PreDeleteRetry:
			case UpdaterSubStatus.PostDelete:
			case UpdaterSubStatus.PreInstall:
			case UpdaterSubStatus.PrepareInstall:
				this.IsEnableMainBtn = true;
				this.IsFullReinstallation = true;
				this.IsEqualGameStatus = true;
				return;
			default:
				this.IsEnableMainBtn = false;
				this.IsFullReinstallation = false;
				this.IsEqualGameStatus = false;
				return;
			}
		}

		/// <summary>
		/// Registrations are keyed by message type, so any string sent to this recipient goes to
		/// HandlePendingGame and any CultureInfo goes to OnCultureChanged.
		/// </summary>
		private void RegisterMessages()
		{
			this.PropertyChanged += new PropertyChangedEventHandler(this.OnViewModelPropertyChanged);
			this.LanguageParameter = CommonParameterType.Language.ToString();
			base.MessengerInstance.Register<string>(this, new Action<string>(this.HandlePendingGame));
			base.MessengerInstance.Register<GameGroup>(this, new Action<GameGroup>(this.ReceiveGameGroup));
			// Lets other components hand this view model a named command to run.
			base.MessengerInstance.Register<KeyValuePair<string, ICommand>>(this, new Action<KeyValuePair<string, ICommand>>(this.ExecuteCommand));
			base.MessengerInstance.Register<CultureInfo>(this, new Action<CultureInfo>(this.OnCultureChanged));
			this.InitializeCommand = new RelayCommand(new Action(this.InitializeAsync));
			this.StartCommand = new RelayCommand(new Action(this.StartFireAndForget));
			// The game's buttons queue, pause, resume, cancel and launch its work through the game
			// work manager; the work runs this view model's updater.
			this.InstallGameCommand = new RelayCommand(async () => { if (await this.ConfirmInstallAsync()) this.AddGameWork(UpdaterStatus.Install, GameWorkType.Install); });
			this.UpdateGameCommand = new RelayCommand(() => this.AddGameWork(UpdaterStatus.Update, GameWorkType.Update));
			this.FileCheckCommand = new RelayCommand(() => this.AddGameWork(UpdaterStatus.FileCheck, GameWorkType.Update));
			// One RelayCommand instance is shared by all three stop properties. With no updater or
			// game, a null id is passed on to the manager.
			this.StopInstallCommand = this.StopUpdateCommand = this.StopRecoverCommand = new RelayCommand(() => GameWorkManager.Instance.PauseGameWorkAsync(this.GameUpdater?.Game?.GameId, false));
			this.ResumeInstallCommand = this.ResumeUpdateCommand = this.ResumeRecoverCommand = new RelayCommand(() => GameWorkManager.Instance.ResumeGameWorkAsync(this.GameUpdater?.Game?.GameId));
			this.CancelInstallCommand = this.CancelFileCheckCommand = new RelayCommand(() => GameWorkManager.Instance.CancelGameWorkAsync(this.GameUpdater?.Game?.GameId, false));
			// Standby cancel goes straight to the updater rather than through the work manager,
			// and does nothing when there is no updater.
			this.CancelStandbyCommand = new RelayCommand(() => this.GameUpdater?.CancelCurrentActionAsync());
			this.StartGameCommand = new RelayCommand(() => GameWorkManager.Instance.LaunchGameAsync(this.GameUpdater?.Game?.GameId));
			this.FindGameCommand = new RelayCommand(() => this.GameUpdater?.CheckGame());
		}

		/// <summary>
		/// A game without its folder yet is first agreed to; then its install options (folder,
		/// language) are chosen, which sets the updater's install path. Either refusal stops it.
		/// </summary>
		private async Task<bool> ConfirmInstallAsync()
		{
			string path = this.GameUpdater?.Game?.InstallPath;
			// The agreement dialog opens only for an empty or nonexistent install folder;
			// comparing with true makes a dialog closed without a result count as a refusal.
			if ((string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path)) && await PopupHelper.OpenDialogOnMainAsync(typeof(Dialogs.InstallGameAgreementWindow)) != true)
				return false;
			return await PopupHelper.OpenDialogOnMainAsync(typeof(Dialogs.GameInstallOptionWindow)) == true;
		}

		private void AddGameWork(UpdaterStatus status, GameWorkType type)
		{
			Game game = this.GameUpdater?.Game;
			// Without a current game nothing is queued.
			if (game == null) return;
			var work = new GameWork { Name = game.GameName, Type = type, InstalledGame = game, GameProductId = game.GameId, Updater = this.GameUpdater };
			// File check is queued as an Update-type work item that carries the FileCheck status.
			work.Statuses.Add(status);
			GameWorkManager.Instance.AddGameWork(work, false, true);
		}

		private void SelectDefaultGame()
		{
			// One entry per game, tagged with its target site's region.
			this.PlayServers = this.SelectedGameGroup.Games.Select((Game it) => new CommonData
			{
				DisplayName = it.GameName,
				Tag = it.TargetSite.Region,
				TargetSite = it.TargetSite
			}).ToList<CommonData>();
			string currentSystemRegion = RegionInfo.CurrentRegion.TwoLetterISORegionName;
			// Order of choice: the system region (case-insensitive), then the CHN region, then the
			// GBL entry when at most one distinct region exists, otherwise the first entry.
			// Example: regions {US, JP} with system region DE gives the first entry, US.
			if (this.PlayServers.Any((CommonData it) => it.TargetSite.Region.Equals(currentSystemRegion, StringComparison.OrdinalIgnoreCase)))
			{
				this.SelectedPlayServer = this.PlayServers.First((CommonData it) => it.TargetSite.Region.Equals(currentSystemRegion, StringComparison.OrdinalIgnoreCase));
				return;
			}
			if (this.PlayServers.Any((CommonData it) => it.TargetSite.Region.Equals(TargetSite.CHN.Region)))
			{
				this.SelectedPlayServer = this.PlayServers.First((CommonData it) => it.TargetSite.Region.Equals(TargetSite.CHN.Region));
				return;
			}
			if (this.PlayServers.Select((CommonData it) => it.TargetSite.Region).Distinct().Count() <= 1)
			{
				this.SelectedPlayServer = this.PlayServers.First((CommonData it) => it.TargetSite.Region.Equals(TargetSite.GBL.Region));
				return;
			}
			// Reached only when the list holds two or more distinct regions, none matching the
			// earlier rules.
			this.SelectedPlayServer = this.PlayServers.FirstOrDefault<CommonData>();
		}
	}
}
