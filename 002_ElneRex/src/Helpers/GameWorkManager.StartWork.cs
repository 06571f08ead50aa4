/*
 * Starts or resumes a game work item's updater and feeds the updater's status events back into the
 * manager. StartGameWorkAsync does nothing unless the work has a non-empty UpdateStatus list and
 * an Updater. Otherwise it subscribes OnWorkStatusChanged, then starts idle work at its first
 * listed status or, for work already under way, retries or re-reports depending on the updater's
 * sub-status, and finally broadcasts "GameWorkUpdated". OnWorkStatusChanged maps the sender back
 * to its GameWork and forwards most sub-statuses to OnUpdaterStatusChanged.
 */
using AldeNo;
using Core;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace ElneRex.Helpers
{
    public partial class GameWorkManager : ObservableObject, IGameWorkManager
    {
        private Task StartGameWorkAsync(GameWork gameWork)
        {
            // On this early return nothing is subscribed, logged or broadcast.
            if (gameWork.UpdateStatus == null || !gameWork.UpdateStatus.Any() || gameWork.Updater == null)
                return Task.CompletedTask;

            LogWorkState("객체 리포트 시작");

            // The handler is attached to the started job's updater.
            var updater = gameWork.Updater;
            var handler = new EventHandler<StatusChangedArgs>(OnWorkStatusChanged);
            // Removing before adding keeps a single subscription when the same work is started
            // again; a new delegate instance still matches because delegates compare by target and
            // method.
            updater.StatusChanged -= handler;
            updater.StatusChanged += handler;

            if (gameWork.Status == UpdaterStatus.Idle)
            {
                gameWork.Status = gameWork.UpdateStatus.First();
                gameWork.Updater.ReportStepAsync(gameWork.Status);
                gameWork.Start();
            }
            else
            {
                var substatus = gameWork.Updater.SubStatus;
                // Error and Hang call Retry before Start, and the listed in-progress sub-statuses
                // re-report the current Status; any other sub-status, such as Complete, skips both
                // calls but still reaches the broadcast below.
                switch (substatus)
                {
                    case UpdaterSubStatus.Error:
                    case UpdaterSubStatus.Hang:
                        gameWork.Updater.Retry();
                        gameWork.Start();
                        break;
                    case UpdaterSubStatus.None:
                    case UpdaterSubStatus.PatchFileDownloaded:
                    case UpdaterSubStatus.FileDownloading:
                    case UpdaterSubStatus.FileDownloaded:
                    case UpdaterSubStatus.Connecting:
                        gameWork.Updater.ReportStepAsync(gameWork.Status);
                        gameWork.Start();
                        break;
                }
            }

            Messenger.Default.Send("GameWorkUpdated");
            LogWorkState("객체 리포트 종료");
            return Task.CompletedTask;
        }

        private void OnWorkStatusChanged(object sender, StatusChangedArgs statusChangedArgs)
        {
            // Matches the sender against each work's Updater with Equals, so events from an
            // updater not in GameWorks are ignored.
            var gamework = GameWorks.FirstOrDefault(_ => sender.Equals(_.Updater));

            if (gamework == null)
                return;

            switch (statusChangedArgs.SubStatus)
            {
                case UpdaterSubStatus.Connecting:
                    OnUpdaterStatusChanged(sender);
                    break;
                case UpdaterSubStatus.FileDownloading:
                    OnUpdaterStatusChanged(sender);
                    break;
                case UpdaterSubStatus.PatchFileDownloaded:
                case UpdaterSubStatus.FileDownloaded:
                case UpdaterSubStatus.Complete:
                case UpdaterSubStatus.ErrorOccurred:
                case UpdaterSubStatus.InstallError:
                case UpdaterSubStatus.Interrupted:
                case UpdaterSubStatus.Cancelled:
                    OnUpdaterStatusChanged(sender);
                    break;
                // Patch-phase sub-statuses are not forwarded to OnUpdaterStatusChanged.
                case UpdaterSubStatus.PatchUpdateStarted:
                case UpdaterSubStatus.PatchUpdating:
                case UpdaterSubStatus.PatchUpdated:
                    break;
                default:
                    // Unlisted values that are defined in UpdaterSubStatus fall through silently;
                    // only values outside the enum throw.
                    if (!Enum.IsDefined(typeof(UpdaterSubStatus), statusChangedArgs.SubStatus))
                        throw new ArgumentOutOfRangeException();
                    break;
            }
        }

        private void InitializeMessaging()
        {
            // The CurrentGameWork change notification is raised before the CheckStartBrowser
            // message is sent.
            RaisePropertyChanged(nameof(GameWorkHolder.CurrentGameWork));
            Logger.Instance.Info($"Push Message");
            Messenger.Default.Send(ViewModels.Constants.CheckStartBrowser);
        }

        private void LogWorkState(string message = null)
        {
            // Frame 1 is the caller of LogWorkState, so each entry names the method that logged
            // it, for example StartGameWorkAsync.
            var method = new StackFrame(1, false).GetMethod();
            var detail = message ?? string.Empty;
            var text = $"[GameWork] {CurrentGameWork?.Name} (Working: {CurrentGameWork?.IsWorking})"
                + $" Status: {CurrentGameWork?.Status}, {method.Name} : {detail}";
            Logger.Instance.Info(text);
        }

        private void RefreshWorkingState()
        {
            var isWorking = GameWorks.Contains(CurrentGameWork);
        }
    }
}
