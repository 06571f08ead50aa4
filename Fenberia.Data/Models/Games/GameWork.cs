using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Fenberia.Data.Models.Games
{
    /// <summary>
    /// One piece of work the launcher runs on a game (install, update, ...): the game, the
    /// updater that does it, the steps it goes through and the step it is at.
    /// </summary>
    public class GameWork
    {
        private IGameUpdater updater;
        private IList<UpdaterStatus> statuses = new List<UpdaterStatus>();
        private EventHandler<StatusChangedArgs> statusChanged;

        public string Name { get; set; }

        public GameWorkType Type { get; set; }

        /// <summary>The work type, under the name some callers read it by.</summary>
        public GameWorkType WorkType
        {
            get => Type;
            set => Type = value;
        }

        public Fenberia.Data.Game InstalledGame { get; set; }

        public GameInfo GameInfo { get; set; }

        public string GameProductId { get; set; }

        /// <summary>The step the work is at.</summary>
        public UpdaterStatus Status { get; set; } = Fenberia.Data.UpdaterStatus.Idle;

        /// <summary>The game the work runs on, as launching looks it up.</summary>
        public string Address => GameProductId;

        /// <summary>The server group whose start timer the work waits for.</summary>
        public string ServerGroup { get; set; }

        /// <summary>True while the work has not run yet.</summary>
        public bool IsNotRun() => !IsRunning;

        /// <summary>Drops the figures of a run that stopped, so the next report starts clean.</summary>
        public void ClearProgress()
        {
            updater?.PropertyBag?.Clear();
        }

        /// <summary>The steps the work goes through, in order.</summary>
        public IList<UpdaterStatus> Statuses
        {
            get => statuses;
            set => statuses = value ?? new List<UpdaterStatus>();
        }

        /// <summary>The steps, under the names some callers read them by.</summary>
        public IList<UpdaterStatus> UpdateStatus
        {
            get => Statuses;
            set => Statuses = value;
        }

        public IList<UpdaterStatus> UpdaterStatus
        {
            get => Statuses;
            set => Statuses = value;
        }

        public IList<UpdaterStatus> UpdaterStatuses
        {
            get => Statuses;
            set => Statuses = value;
        }

        /// <summary>The updater that does the work; its status changes are passed on through <see cref="StatusChanged"/>.</summary>
        public IGameUpdater Updater
        {
            get => updater;
            set
            {
                if (updater != null)
                {
                    updater.StatusChanged -= OnUpdaterStatusChanged;
                }

                updater = value;
                if (updater != null)
                {
                    updater.StatusChanged += OnUpdaterStatusChanged;
                }
            }
        }

        /// <summary>The updater, under the names some callers read it by.</summary>
        public IGameUpdater GameUpdater
        {
            get => Updater;
            set => Updater = value;
        }

        public IGameUpdater CurrentUpdater
        {
            get => Updater;
            set => Updater = value;
        }

        /// <summary>True while the work is started and not paused.</summary>
        public bool IsWorking { get; private set; }

        /// <summary>True when the work has an updater that can pause it and resume it.</summary>
        public bool CanResumeOrPause => updater != null;

        /// <summary>True while the updater runs a step.</summary>
        public bool IsRunning { get; set; }

        /// <summary>Raised, with the updater as sender, when the updater's status changes.</summary>
        public event EventHandler<StatusChangedArgs> StatusChanged
        {
            add => statusChanged += value;
            remove => statusChanged -= value;
        }

        /// <summary>Points the work at the game with the given product id.</summary>
        public void UpdateContents(string gameId)
        {
            GameProductId = gameId;
        }

        /// <summary>Runs the current step on the updater; without an updater the work only counts as started.</summary>
        public Task Start()
        {
            IsWorking = true;
            return updater == null ? Task.CompletedTask : updater.RunGameWorkAsync(Status);
        }

        /// <summary>Starts (or restarts) the download the current step does.</summary>
        public Task Download() => Start();

        public Task Pause()
        {
            IsWorking = false;
            return updater == null ? Task.CompletedTask : updater.PauseCurrentActionAsync();
        }

        public Task Cancel()
        {
            IsWorking = false;
            return updater == null ? Task.CompletedTask : updater.CancelCurrentActionAsync();
        }

        private void OnUpdaterStatusChanged(object sender, StatusChangedArgs e)
        {
            // A step that ended, failed, stopped or paused leaves the work no longer working.
            switch (e.SubStatus)
            {
                case UpdaterSubStatus.Complete:
                case UpdaterSubStatus.ErrorOccurred:
                case UpdaterSubStatus.InstallError:
                case UpdaterSubStatus.Interrupted:
                case UpdaterSubStatus.Cancelled:
                case UpdaterSubStatus.Paused:
                    IsWorking = false;
                    break;
            }
            statusChanged?.Invoke(sender, e);
        }
    }
}
