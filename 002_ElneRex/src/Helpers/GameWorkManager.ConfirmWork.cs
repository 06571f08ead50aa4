/*
 * Adds a game job to the GameWorks queue and starts it, asking the user first when another job is
 * already running. With nothing running, the job moves to the front, becomes CurrentGameWork and
 * starts. If a job is running, a confirm dialog decides: the primary choice cancels the current
 * job when it is an install, or calls StartGameWorkAsync on it otherwise, and then puts the new
 * job first. The secondary choice appends the job if absent and starts it without reordering.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using MvvmDialogs;
using AldeNo;

namespace ElneRex.Helpers
{
	public partial class GameWorkManager : ObservableObject, IGameWorkManager
	{
		private async Task ConfirmGameWorkAsync(GameWork game)
		{
			// Both parts must hold: a current job is set and at least one queued job has an
			// updater and is working.
			if (CurrentGameWork != null && GameWorks.Any(IsGameWorkValid))
			{
				// The dialog text uses the first status entry, so an empty or null list throws
				// before any prompt is shown.
				if (game.UpdaterStatus == null || !game.UpdaterStatus.Any())
				{
					throw new Exception("The game work has no updater status.");
				}
				string message = LocalizationManager.Strings.ForceCloseAndReinstallGameMessage;
				message = GetStatusText(message, game.UpdaterStatus.FirstOrDefault());
				string title = LocalizationManager.Strings.GameMayBeInProgressConfirmTitle;
				string primaryButton = LocalizationManager.Strings.ForceCloseAndReinstallGame;
				switch (await PopupHelper.ShowConfirmWindow(title, message, primaryButton, showCancel: true))
				{
				case ConfirmWindowResult.PrimaryButton:
					if (CurrentGameWork != null)
					{
						if (CurrentGameWork.WorkType == GameWorkType.Install)
						{
							if (GameWorks.Contains(CurrentGameWork))
							{
								await CancelGameWorkAsync(CurrentGameWork.GameProductId, true);
								DispatcherHelper.UIDispatcher.Invoke(new Action(RefreshWorkingState));
							}
						}
						else
						{
							await StartGameWorkAsync(CurrentGameWork);
						}
					}
					// Removing before inserting keeps a single copy; the queue [A, game, B]
					// becomes [game, A, B].
					if (GameWorks.Contains(game))
					{
						GameWorks.Remove(game);
					}
					GameWorks.Insert(0, game);
					CurrentGameWork = GameWorks.First();
					await StartGameWorkAsync(CurrentGameWork);
					break;
				case ConfirmWindowResult.SecondaryButton:
					if (!GameWorks.Contains(game))
					{
						GameWorks.Add(game);
					}
					// CurrentGameWork is left unchanged here.
					await StartGameWorkAsync(game);
					break;
				default:
					// Any other dialog result, such as closing the window without a choice, aborts without
					// changing the queue.
					break;
				}
				return;
			}
			if (GameWorks.Contains(game))
			{
				GameWorks.Remove(game);
			}
			GameWorks.Insert(0, game);
			CurrentGameWork = GameWorks.First();
			await StartGameWorkAsync(CurrentGameWork);
		}

		/// <summary>
		/// A job counts as running while it has an updater and is working.
		/// </summary>
		private static bool IsGameWorkValid(GameWork work)
		{
			return work.Updater != null && work.IsWorking;
		}
	}
}
