using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElneRex;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GameUpdateService;
using Microsoft.ApplicationInsights;
using AldeNo;
using ElneRex.Services;
using ElneRex.Helpers;


namespace ElneRex.Helpers
{
    public partial class GameWorkManager : ObservableObject, IGameWorkManager
    {
        #region GAME WORK CONTROL

        public async Task PauseGameWorkAsync(string gameId, bool skipNotify)
        {
            var work = GameWorks.FirstOrDefault(d => d.GameProductId == gameId);

            if (work == null)
            {
                return;
            }

            // Pausing also discards the job's progress, so the next report has no stale figures.
            LogWorkState("");
            await work.Updater.PauseCurrentActionAsync();
            work.ClearProgress();

            if (!skipNotify)
            {
                ProcessMessageAsync(gameId);
            }
        }

        public async Task CancelGameWorkAsync(string gameId, bool skipNotify)
        {
            var work = GameWorks.FirstOrDefault(d => d.GameProductId == gameId);

            if (work == null)
            {
                return;
            }

            await work.Updater.CancelCurrentActionAsync();

            if (!skipNotify)
            {
                ProcessMessageAsync(gameId);
            }
        }

        private async void OnUpdaterStatusChanged(object sender)
        {
            // Jobs are matched by updater instance, so a status change from an updater no longer
            // in the list is ignored.
            var work = GameWorks.FirstOrDefault(d => object.Equals(d.Updater, sender));

            if (work == null)
            {
                return;
            }

            // The job is finished once the current step is the last in the list (a trailing None
            // is no step), or the updater has failed or been canceled or interrupted; in each case the outcome is reported instead of
            // starting another step.
            if (work.Status == work.Statuses.LastOrDefault(s => s != UpdaterStatus.None)
                || work.Updater.SubStatus == UpdaterSubStatus.ErrorOccurred
                || work.Updater.SubStatus == UpdaterSubStatus.InstallError
                || work.Updater.SubStatus == UpdaterSubStatus.Interrupted
                || work.Updater.SubStatus == UpdaterSubStatus.Cancelled)
            {
                ProcessMessageAsync(work.GameProductId);
                // The job has ended: the next job that has not started yet becomes current.
                var next = GameWorks.FirstOrDefault(d => d != work && d.Status == UpdaterStatus.Idle);
                if (next != null)
                {
                    CurrentGameWork = next;
                    await StartGameWorkAsync(next);
                }
                return;
            }

            // The step list is rebuilt without the current step, so the list always begins with
            // the next one. With steps A, B, C and current A, the list becomes B, C and B is the
            // new current step.
            var statusList = work.Statuses.ToList();
            statusList.Remove(work.Status);
            work.Statuses = statusList;
            work.Status = work.Statuses.FirstOrDefault();

            await StartGameWorkAsync(work);
        }

        /// <summary>
        /// Tells the views that a job's state changed (paused, cancelled, finished): the same
        /// "GameWorkUpdated" message a started job sends.
        /// </summary>
        private Task ProcessMessageAsync(string gameId)
        {
            LogWorkState(gameId);
            Messenger.Default.Send("GameWorkUpdated");
            return Task.CompletedTask;
        }

        #endregion
    }
}
