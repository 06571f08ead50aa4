using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AldeNo;
using Fenberia.Data;
using Fenberia.Data.Enums;
using GameUpdateService.Models;
using GameUpdateService.Updaters.Lineage1.Exceptions;
using PRIRAVIO.Lineage1;

namespace GameUpdateService.Updaters.Lineage1
{
    /// <summary>
    /// The L1 update as an <see cref="IGameUpdater"/>: drives an <see cref="L1UpdateManager"/> and
    /// reports its phases as updater statuses and its file counts as progress.
    /// </summary>
    public class L1GameUpdater : GameUpdaterBase
    {
        private readonly L1UpdateManager _updateManager;

        private IL1ProgressController _progressController;

        private L1UpdateResult _lastResult;

        private bool _isPausing;

        public L1GameUpdater(Game game, L1UpdateServerNetwork serverNetwork)
        {
            Game = game;
            _updateManager = new L1UpdateManager(serverNetwork.GetServerType());
        }

        /// <summary>
        /// The update server ("host:port"). Set after the server type, because setting the type
        /// resets the host; without it the server type's own host is used.
        /// </summary>
        public string UpdateHost
        {
            set => _updateManager.Updater.SetUpdateHost(value);
        }

        public override bool CheckInstalled()
        {
            return !string.IsNullOrEmpty(InstallPath) && Directory.Exists(InstallPath);
        }

        public override async Task<GameUpdateStatus> CheckUpdateAsync()
        {
            if (Status == UpdaterStatus.Standby)
            {
                return GameUpdateStatus.Standby;
            }

            if (!CheckInstalled())
            {
                OnStatusChanged(UpdaterStatus.Install, UpdaterSubStatus.None);
                return GameUpdateStatus.Install;
            }

            _updateManager.WorkingPath = InstallPath;
            var errors = _updateManager.Updater.GetErrors();
            var known = errors.Count;
            var hasUpdate = await new L1UpdateProgressController(_updateManager.Updater).HasUpdate();

            // A count the provider gave without reaching its server or reading the client's files
            // (it records an error) says nothing: the update runs and reports why.
            var failed = errors.Cast<ExceptionInfo>().Skip(known).Any(e => e.GetLevel() == ExceptionLevel.ERROR);
            return hasUpdate || failed ? GameUpdateStatus.Update : GameUpdateStatus.Latest;
        }

        public override void MoveNextSubStatus()
        {
        }

        public override void ResetStatus()
        {
            OnStatusChanged(UpdaterStatus.None, UpdaterSubStatus.None);
            Progress = 0;
        }

        public override void CheckGame()
        {
            if (Status != UpdaterStatus.None)
            {
                return;
            }

            if (CheckInstalled() == false)
            {
                OnStatusChanged(UpdaterStatus.Install, UpdaterSubStatus.None);
            }
        }

        /// <summary>
        /// The L1 client has no install of its own (its update needs the client's time and
        /// server-id files): an install work ends at once in an install error.
        /// </summary>
        public override Task InstallGameAsync()
        {
            OnStatusChanged(UpdaterStatus.Install, UpdaterSubStatus.InstallError);
            return Task.CompletedTask;
        }

        public override Task CheckInstallerSize()
        {
            throw new NotSupportedException("L1 updater does not install.");
        }

        public override Task UpdateGameAsync()
        {
            return RunAsync(UpdaterStatus.Update, false, new L1UpdateProgressController(_updateManager.Updater));
        }

        public override Task FileCheckGameAsync()
        {
            return RunAsync(UpdaterStatus.FileCheck, true, new L1RecoveryProgressController(_updateManager.Updater));
        }

        /// <summary>
        /// The L1 update cannot hold mid-file: pausing stops it, and a resume starts the same work
        /// again (files already done are no longer newer than the local timestamp).
        /// </summary>
        public override async Task PauseCurrentActionAsync()
        {
            _isPausing = true;
            await StopAsync();
        }

        public override Task ResumeCurrentActionAsync()
        {
            return RunGameWorkAsync(Status);
        }

        public override async Task CancelCurrentActionAsync()
        {
            await StopAsync();
        }

        public override async Task StandbyGameAsync()
        {
            if (_updateManager.Updating)
            {
                await PauseCurrentActionAsync();
            }

            Progress = 0;
            OnStatusChanged(UpdaterStatus.Standby, SubStatus);
        }

        public override Task RunGameWorkAsync(UpdaterStatus todoStatus)
        {
            switch (todoStatus)
            {
                case UpdaterStatus.Install:
                    return InstallGameAsync();
                case UpdaterStatus.Update:
                    return UpdateGameAsync();
                case UpdaterStatus.FileCheck:
                    return FileCheckGameAsync();
                default:
                    throw new ArgumentOutOfRangeException(nameof(todoStatus), todoStatus, null);
            }
        }

        private async Task StopAsync()
        {
            try
            {
                await _updateManager.StopAsync();
            }
            catch (OperationCanceledException)
            {
                // A stopped run ends canceled; RunAsync reports it.
            }
        }

        /// <summary>
        /// Runs one update or recovery to its Done phase. A canceled run ends Interrupted (or
        /// Paused); a run with errors ends ErrorOccurred and throws its first error.
        /// </summary>
        private async Task RunAsync(UpdaterStatus status, bool isRecovery, IL1ProgressController progressController)
        {
            _isPausing = false;
            _lastResult = null;
            _progressController = progressController;
            _updateManager.WorkingPath = InstallPath;

            OnStatusChanged(status, UpdaterSubStatus.Prepare);
            await _progressController.Refresh();
            Progress = 0;
            DownloadTotalSize = _progressController.UpdateCount;

            var configurator = new L1SubscribeConfigurator();
            configurator.AddStateHandler(isRecovery ? L1UpdatePhase.Recovering : L1UpdatePhase.Downloading, CreateSubscriber(status, UpdaterSubStatus.Download));
            configurator.AddStateHandler(L1UpdatePhase.Packing, CreateSubscriber(status, UpdaterSubStatus.Install));
            configurator.AddStateHandler(L1UpdatePhase.Done, new L1RelaySubscriber(_ => { }, _ => { }, result => _lastResult = result));

            try
            {
                await Task.Run(() => _updateManager.StartAsync(InstallPath, isRecovery, configurator));
            }
            catch (OperationCanceledException)
            {
                OnStatusChanged(_isPausing ? status : UpdaterStatus.None, _isPausing ? UpdaterSubStatus.Paused : UpdaterSubStatus.Interrupted);
                return;
            }

            if (_lastResult.State == L1ResultState.Error)
            {
                OnStatusChanged(status, UpdaterSubStatus.ErrorOccurred);
                var errors = _lastResult.Exceptions.ToList();
                var error = errors.FirstOrDefault(e => e.Level == ExceptionLevel.ERROR) ?? errors.First();
                // Listeners (the main window) are told the error the run ends in.
                OnErrorDataEvent(new ErrorData { Type = ErrorType.GameUpdateError, ExceptionInfo = error, ActivityId = CurrentActivityId, Game = Game, ErrorType = error.L1ExceptionCode.ToString(), ErrorDetailMsg = error.Message });
                throw error;
            }

            OnStatusChanged(status, UpdaterSubStatus.Complete);
            CanStartGame = true;
            OnStatusChanged(status == UpdaterStatus.Update ? UpdaterStatus.End : UpdaterStatus.None, UpdaterSubStatus.None);
        }

        /// <summary>
        /// Each file a phase starts moves the run's progress one file on.
        /// </summary>
        private IL1Subscriber CreateSubscriber(UpdaterStatus status, UpdaterSubStatus subStatus)
        {
            return new L1RelaySubscriber(
                started =>
                {
                    OnStatusChanged(status, subStatus);
                    MoveProgress();
                },
                reporter => MoveProgress(),
                result => { });
        }

        private void MoveProgress()
        {
            _progressController.MoveNext();
            if (_progressController.UpdateCount > 0)
            {
                Progress = _progressController.ProgressPercent;
            }
            CurrentDownloadSize = _progressController.ProgressCount;
        }

        protected virtual void OnStatusChanged(UpdaterStatus status, UpdaterSubStatus subStatus)
        {
            Logger.Instance.Debug($"GameId [{Game.GameId}] [({Status} {SubStatus})] -> [({status}) ({subStatus})]");

            PreStatus = Status;
            PreSubStatus = SubStatus;
            Status = status;
            SubStatus = subStatus;

            base.OnStatusChanged(new StatusChangedArgs
            {
                ActivityId = CurrentActivityId,
                Game = Game,
                Status = Status,
                SubStatus = SubStatus,
                PreviousStatus = PreStatus,
                PreviousSubStatus = PreSubStatus,
                Properties = PropertyBag.ToDictionary()
            });
        }
    }
}
