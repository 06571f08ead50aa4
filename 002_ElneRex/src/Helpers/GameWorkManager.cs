/*
 * Keeps a lazily created list of game download works plus a current work whose changes are raised
 * to bound views. Resuming makes a resumable work current and runs its download off the calling
 * thread; removing detaches the status handler, drops the work from the list, then cancels it.
 */
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElneRex.Helpers
{
    public partial class GameWorkManager : ObservableObject, IGameWorkManager
    {
        private static GameWorkManager _Instance;

        private GameWork currentGameWork;
        private IList<GameWork> gameWorkCache;

        public GameWorkManager()
        { }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static GameWorkManager Instance => _Instance ?? (_Instance = new GameWorkManager());

        public IList<GameWork> GameWorks => gameWorkCache ?? (gameWorkCache = new List<GameWork>());

        public GameWork CurrentGameWork
        {
            get => currentGameWork;
            set => Set(() => CurrentGameWork, ref currentGameWork, value);
        }

        /// <summary>
        /// False when there is no current work.
        /// </summary>
        public bool IsWorking => CurrentGameWork?.IsWorking == true;

        public void RemoveGameWork(string gameId)
        {
            var targetGameWork = GameWorks.FirstOrDefault(w => w.InstalledGame.GameId == gameId);
            if (targetGameWork == null) return;

            // Detached before Cancel, so any status change Cancel raises no longer reaches
            // OnWorkStatusChanged.
            targetGameWork.StatusChanged -= OnWorkStatusChanged;

            GameWorks.Remove(targetGameWork);
            targetGameWork.Cancel();
        }

        public async Task ResumeGameWorkAsync(string gameId)
        {
            var existGameWork = GameWorks.FirstOrDefault(w => w.InstalledGame?.GameId == gameId);
            // A missing work, or one that cannot resume or pause, leaves the current work
            // unchanged.
            if (existGameWork?.CanResumeOrPause == true)
            {
                CurrentGameWork = existGameWork;
                // Download runs on a thread-pool thread, so the caller is not blocked. The
                // returned task completes when Download returns.
                await Task.Run(() =>
                {
                    existGameWork.Download();
                });
            }
        }
        internal string GetStatusText(string gameId, UpdaterStatus status)
        {
            // A null or empty id yields an empty string rather than a bare status.
            if (string.IsNullOrEmpty(gameId)) return string.Empty;

            string text = string.Empty;

            switch (status)
            {
                case UpdaterStatus.Start: text = LocalizationManager.GetString("game_task_car_downloading"); break;
                case UpdaterStatus.Waitting: text = LocalizationManager.GetString("game_task_car_waittintg"); break;
                case UpdaterStatus.Paused: text = LocalizationManager.GetString("game_task_car_pause"); break;
                default: break;
            }

            // Statuses not listed above add no text. For example, "g1" with an unlisted status
            // gives "g1 " with a trailing space.
            return string.Concat(gameId, " ", text);
        }
    }
}
