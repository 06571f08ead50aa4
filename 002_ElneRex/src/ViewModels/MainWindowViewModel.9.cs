using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using MvvmDialogs;
using Newtonsoft.Json;
using Formula.Services.ThirdPartySignIn;
using L1UpdaterLib;
using NCDeviceNet;

namespace ElneRex.ViewModels
{
	public partial class MainWindowViewModel : LauncherViewModelBase
	{
		private sealed partial class ContentLoaderState
		{
			internal async Task LoadContent()
			{
				// Resolves the menu entry's URL through the web service before navigating.
				string url = await App.WebService.GetContentUrlAsync(this.MenuItem.Url, true);
				NavigateAsync(url);
			}
		}

		private async Task SelectGameGroup(GameGroup group)
		{
			if (group == null)
			{
				return;
			}
			group.IsSelected = true;
			Game game = group.Games.FirstOrDefault(IsGameEnabled);
			// Compares against the current group's selected game, so reselecting the same game
			// does nothing. If no game in the group is enabled, game is null and this line throws.
			if (this.SelectedGameGroup.SelectedGame.GameCode != game.GameCode)
			{
				this.SelectedGameGroup = group;
				this.SelectedGameGroup.SelectedGame = game;
				this.SelectedGameGroup.SelectedGameCode = game.GameCode;
				SaveLastGameCode(game.GameCode);
				await Task.Delay(500);
			}
		}

		private async Task OnRefreshRequested()
		{
			await NavigateAsync(this.launcher.Settings.HomeUrl);
		}

		/// <summary>
		/// async void: exceptions here are not observed by callers, and each check awaits, so state
		/// can change between them.
		/// </summary>
		private async void CheckGameUpdate()
		{
			GameGroup group = this.SelectedGameGroup;
			Game game = group.SelectedGame;
			if (!(await game.IsInstalledAsync()))
			{
				return;
			}
			// Only one update runs at a time; an update already in progress blocks queuing
			// another.
			if (await GameUpdater.Instance.IsUpdatingAsync())
			{
				return;
			}
			// An update cannot be queued without GameInfo.
			if (game.GameInfo == null)
			{
				return;
			}
			if (await game.IsUpToDateAsync())
			{
				return;
			}
			GameWork work = new GameWork
			{
				GameInfo = game.GameInfo,
				Statuses = new UpdaterStatus[] { UpdaterStatus.Update }
			};
			GameUpdater.Instance.Start(work, false, false);
		}
	}
}
