/*
 * Handles the launcher window's page navigation and game selection. ContentLoaderState passes a
 * menu item's URL through TryMakeSSOUrlAsync and loads the result with its owner's NavigateAsync,
 * which the refresh action also uses. SelectGameGroup switches to a group's first enabled game and
 * saves its id, and CheckGameUpdate queues an update job for the selected game.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using ElneRex.Settings;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using MvvmDialogs;
using Newtonsoft.Json;
using Formula.Services.ThirdPartySignIn;

namespace ElneRex.ViewModels
{
	public partial class MainWindowViewModel : LauncherViewModelBase
	{
		private sealed partial class ContentLoaderState
		{
			internal MainWindowViewModel Owner { get; set; }

			internal MenuItem MenuItem { get; set; }

			internal async Task LoadContent()
			{
				// Both Owner and MenuItem are dereferenced here, so they must be set before
				// LoadContent runs.
				string url = await Core.LauncherServiceLocatorReader.Invoke().TryMakeSSOUrlAsync(this.MenuItem.Url, true);
				await this.Owner.NavigateAsync(url);
			}
		}

		private async Task SelectGameGroup(GameGroup group)
		{
			if (group == null)
			{
				return;
			}
			group.IsSelected = true;
			Game game = group.Games.FirstOrDefault(g => g.IsEnabled);
			// Group, game, code and saved id change only when the candidate differs from the
			// current game; picking the same game again just marks the group selected.
			if (this.SelectedGameGroup.SelectedGame.GameId != game.GameId)
			{
				this.SelectedGameGroup = group;
				this.SelectedGameGroup.SelectedGame = game;
				this.SelectedGameGroup.SelectedGameCode = game.GameId;
				AppSettings.LastSelectedGameId = game.GameId;
				await Task.Delay(500);
			}
		}

		private async Task OnRefreshRequested()
		{
			await NavigateAsync(this.launcher.Settings.HomeUrl);
		}

		/// <summary>
		/// Shows the page in the browser, with the margin of a home or sub page; without a URL, the
		/// launcher's home page.
		/// </summary>
		private Task NavigateAsync(string url = null, object parameter = null)
		{
			// Only a null URL falls back to the home page; an empty one is caught below, as is a
			// missing browser, and nothing loads.
			url = url ?? this.launcher?.Settings?.HomeUrl;
			if (this.WebBrowser == null || string.IsNullOrEmpty(url))
			{
				return Task.CompletedTask;
			}

			UpdateMargin(url);
			this.WebBrowser.Load(url);
			return Task.CompletedTask;
		}

		private async void CheckGameUpdate()
		{
			GameGroup group = this.SelectedGameGroup;
			Game game = group.SelectedGame;
			if (!game.IsInstalled)
			{
				return;
			}
			if (Helpers.GameWorkManager.Instance.IsWorking)
			{
				return;
			}
			// An update cannot be queued without an updater.
			if (game.Updater == null)
			{
				return;
			}
			// Any status other than Latest queues the update job.
			if (await game.Updater.CheckUpdateAsync() == GameUpdateStatus.Latest)
			{
				return;
			}
			GameWork work = new GameWork
			{
				GameInfo = game,
				Statuses = new UpdaterStatus[] { UpdaterStatus.Update }
			};
			Helpers.GameWorkManager.Instance.AddGameWork(work, false, false);
		}
	}
}
