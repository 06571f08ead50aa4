/*
 * Reacts to a server group's timer firing, runs a single game work, and gates a run behind
 * prechecks. Current_Elapsed takes the elapsed group name and either removes the matching current
 * work or makes the current work yield. It then rotates GameWorks until a work that has not run is
 * first, and starts that work as CurrentGameWork. RunWork sets IsRunning from the updater's
 * sub-status after the run. Precheck returns false on any failed condition, on a No from the
 * blocking-software prompt, or on an exception.
 */
using AldeNo;
using CefSharp;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;



namespace ElneRex.Helpers
{
    public partial class GameWorkManager : ObservableObject, IGameWorkManager
    {
        /// <summary>
        /// e is a server group name, and only the first work whose ServerGroup equals it is
        /// considered.
        /// </summary>
        private async void Current_Elapsed(object sender, string e)
        {
            if (CurrentGameWork == null) return;
            var finish = GameWorks
                .FirstOrDefault(work => work.ServerGroup == e);
            if (finish == null) return;
            LogWorkState("Current_Elapsed");
            Logger.Instance.Error("workingItemGroup:" + CurrentGameWork.ServerGroup + ", finishGroup:" +
                                    finish.ServerGroup + ".");
            // When the elapsed group is the current one, its work is removed only if its updater
            // is Checked or FileUpdatedFinish, and the handler ends there either way.
            if (CurrentGameWork.ServerGroup == finish.ServerGroup)
            {
                if (finish.CurrentUpdater.SubStatus == UpdaterSubStatus.Checked ||
                    finish.CurrentUpdater.SubStatus == UpdaterSubStatus.FileUpdatedFinish)
                    RemoveGameWork(finish.ServerGroup);
                return;
            }

            // Another group's timer fired, so the current work yields. A finished work raises
            // OtherGroupGameStarting only when more than one work exists. An updating or
            // speed-testing work gets OnWorkStatusChanged subscribed before its pause is
            // requested. Other sub-statuses do nothing here.
            switch (CurrentGameWork.CurrentUpdater.SubStatus)
            {
                case UpdaterSubStatus.Checked:
                case UpdaterSubStatus.FileUpdatedFinish:
                    if (GameWorks?.Count > 1)
                    {
                        Logger.Instance.Error(
                            ViewModels.Constants.Message_StartGameTimer_Elapsed_OtherGroupGameStarting);
                        Dispatcher.CurrentDispatcher.Invoke(
                            this.OtherGroupGameStarting);
                    }

                    break;
                case UpdaterSubStatus.DataUpdating:
                case UpdaterSubStatus.DataUpdatingStarted:
                case UpdaterSubStatus.SpeedTestStarted:
                case UpdaterSubStatus.SpeedTestFinished:
                    CurrentGameWork.CurrentUpdater.StatusChanged +=
                        OnWorkStatusChanged;
                    CurrentGameWork.CurrentUpdater.PauseCurrentActionAsync();

                    if (GameWorks.Contains(CurrentGameWork))
                    {
                        Dispatcher.CurrentDispatcher.Invoke(
                            this.OtherGroupGameStarting);
                    }

                    break;
            }

            // With no works, or none that has not run, messaging is reinitialised and nothing new
            // starts.
            if (!GameWorks.Any() || !GameWorks.Any(work => work.IsNotRun()))
            {
                Logger.Instance.Error(
                    ViewModels.Constants.Message_StartGameTimer_Elapsed_StartedAllGames);
                InitializeMessaging();
                return;
            }

            // Moves already-run works from the front to the back, e.g. [A run, B not run, C]
            // becomes [B, C, A]. The loop ends because the check above found at least one work
            // that has not run.
            while (!GameWorks.First().IsNotRun())
            {
                var item = GameWorks.First();
                GameWorks.Remove(item);
                GameWorks.Add(item);
            }

            CurrentGameWork = GameWorks.FirstOrDefault();
            if (CurrentGameWork == null) return;

            Logger.Instance.Error("workingItemGroup:" + CurrentGameWork.ServerGroup + " started.");

            // A cancelled start is swallowed so the handler simply ends.
            try
            {
                await StartGameWorkAsync(CurrentGameWork);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task RunWork(GameWork item)
        {
            LogWorkState("RunWork start");
            await item.CurrentUpdater.RunGameWorkAsync(item.Status);

            // NotPatchable after the run means the work is not running, and any other sub-status
            // marks it running.
            if (item.CurrentUpdater.SubStatus == UpdaterSubStatus.NotPatchable)
                item.IsRunning = false;
            else
                item.IsRunning = true;
            LogWorkState("RunWork end");
        }

        private async Task<bool> Precheck()
        {
            try
            {
                if (this.IsMultiRunning) return false;
                if (GameWorks?.Count == 0) return false;
                if (NotCompleteWorks.Count == 0 || CurrentGameWork == null) return false;
                var groups = await GroupsByExcutableGameWorks();

                Logger.Instance.Error(
                    ViewModels.Constants.Message_RunGame_Precheck_CheckFilePath);
                // The failing path is returned alongside the flag so it can be logged.
                var (isPass, inValidPath) = this.CheckGameFilePath(groups);
                if (isPass == false)
                {
                    Logger.Instance.Error(string.Format(
                        ViewModels.Constants.Message_RunGame_Precheck_Invalid_FilePath,
                        inValidPath));
                    return false;
                }

                var result = await CheckInBlockingSoftware(groups);

                // Only an explicit No stops the run. OK, None and any other result reach the true
                // return.
                switch (result)
                {
                    case ConfirmWindowResult.OK:
                    case ConfirmWindowResult.None:
                        break;
                    case ConfirmWindowResult.No:
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception signals killing on the dispatcher, reports code NCGAME_087 and
                // blocks the run.
                Dispatcher.CurrentDispatcher.Invoke(this.OnKillingSignalled);
                ErrorReportHelper.SendError("NCGAME_087", ex);
                return false;
            }
        }
    }
}
