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
        /// Created on first access and shared from then on.
        /// </summary>
        public static GameWorkManager Instance => _Instance ?? (_Instance = new GameWorkManager());

        public IList<GameWork> GameWorks => gameWorkCache ?? (gameWorkCache = new List<GameWork>());

        public GameWork CurrentGameWork
        {
            get => currentGameWork;
            set => Set(() => CurrentGameWork, ref currentGameWork, value);
        }

        /// <summary>
        /// False when there is no current job.
        /// </summary>
        public bool IsWorking => CurrentGameWork?.IsWorking == true;

        public void RemoveGameWork(string gameId)
        {
            var targetGameWork = GameWorks.FirstOrDefault(w => w.InstalledGame.GameId == gameId);
            if (targetGameWork == null) return;

            // Unsubscribe before Cancel so the status change raised by cancelling is not handled
            // by this manager.
            targetGameWork.StatusChanged -= OnWorkStatusChanged;

            GameWorks.Remove(targetGameWork);
            targetGameWork.Cancel();
        }

        public async void AddGameWork(GameWork addItem, bool needRemoveExistGameWork = false, bool forceAdd = false)
        {
            // 已經添加過這個圖標
            var installedGameExitGameWork = GameWorks.FirstOrDefault(w => w.InstalledGame?.GameId == addItem.InstalledGame?.GameId);
            // 新的game work
            var sameNewWorkExitGameWork = GameWorks.FirstOrDefault(w => w.Type == addItem.Type &&
                                                                        w.NewVersion == addItem.NewVersion);

            // Unless forceAdd is set, the job is skipped when the game already has a job, or, if
            // removal was asked for, only when a job with the same type and version also exists.
            if (forceAdd == false && ((needRemoveExistGameWork == false && installedGameExitGameWork != null) ||
                (needRemoveExistGameWork && installedGameExitGameWork != null && sameNewWorkExitGameWork != null)))
            {
                var text = GetStatusText(installedGameExitGameWork.InstalledGame?.GameId, installedGameExitGameWork.Status);
                if (string.IsNullOrEmpty(text) == false)
                {
                    Fenberia.Services.NotificationService.ShowNotification($"{installedGameExitGameWork.InstalledGame?.GameData?.Name} {text}");
                }

                // 已經存在相同的game work
                return;
            }

            // The old job for this game is removed and cancelled before the new one is added, so
            // both are never in the list under one game id.
            if (needRemoveExistGameWork && installedGameExitGameWork != null)
            {
                // 如果想移除已經存在相同GameId的gamework
                var text = GetStatusText(installedGameExitGameWork.InstalledGame?.GameId, installedGameExitGameWork.Status);
                if (string.IsNullOrEmpty(text) == false)
                {
                    Fenberia.Services.NotificationService.ShowNotification($"{installedGameExitGameWork.InstalledGame?.GameData?.Name} {text}");
                }

                await Task.Run(() =>
                {
                    RemoveGameWork(installedGameExitGameWork.InstalledGame?.GameId);
                });
            }

            // Subscribe before adding; every removal path unsubscribes, so a job stays subscribed
            // only while it is in the list.
            addItem.StatusChanged += OnWorkStatusChanged;

            // The newest job always becomes current, even when other jobs are still queued.
            CurrentGameWork = addItem;
            GameWorks.Add(addItem);

            //触发下载下一个任务
            if (addItem.Status == UpdaterStatus.Start)
                addItem.Pause();
            // A job already in Start is paused first, so Download begins again from the newest
            // job.
            addItem.Download();
        }

        public async void ClearAll(string gameId = null)
        {
            // A null gameId falls back to the current job's game, and if there is no current job,
            // nothing is matched.
            var targetGameId = gameId ?? CurrentGameWork?.InstalledGame?.GameId;

            var removeItem = GameWorks.FirstOrDefault(w => w.InstalledGame.GameId == targetGameId);

            if (removeItem != null)
            {
                removeItem.StatusChanged -= OnWorkStatusChanged;
                GameWorks.Remove(removeItem);
            }

            // Per game, only the first Add or Install job whose NewVersion differs from the
            // installed version is removed; later mismatches stay.
            var sameAddOrInstallWorks = GameWorks.Where(w => w.Type == GameWorkType.Add || w.Type == GameWorkType.Install);
            foreach (var group in sameAddOrInstallWorks.GroupBy(w => w.InstalledGame.GameId))
            {
                await Task.Run(() =>
                {
                    var needRemoveGameWork = group.FirstOrDefault(w => w.NewVersion != VersionHelper.Instance.Current.InstalledVersion);
                    if (needRemoveGameWork != null)
                    {
                        needRemoveGameWork.StatusChanged -= OnWorkStatusChanged;
                        GameWorks.Remove(needRemoveGameWork);
                    }
                });
            }

            // Cancel runs last, after the job is out of the list and unsubscribed.
            removeItem?.Cancel();
        }

        public async Task ResumeGameWorkAsync(string gameId)
        {
            var existGameWork = GameWorks.FirstOrDefault(w => w.InstalledGame?.GameId == gameId);
            // Only a resumable job becomes current and restarts its download.
            if (existGameWork?.CanResumeOrPause == true)
            {
                CurrentGameWork = existGameWork;
                await Task.Run(() =>
                {
                    existGameWork.Download();
                });
            }
        }
        public async Task PauseGameWorkAsync(string gameId, bool forcePause = false)
        {
            var existGameWork = GameWorks.FirstOrDefault(w => w.InstalledGame?.GameId == gameId);
            // With forcePause, Pause is tried even when the job reports it cannot pause; a missing
            // job is skipped.
            if (existGameWork?.CanResumeOrPause == true || forcePause)
            {
                await Task.Run(() =>
                {
                    existGameWork?.Pause();
                });
            }
        }

        public async Task CancelGameWorkAsync(string gameId, bool forceCancel = false)
        {
            var existGameWork = GameWorks.FirstOrDefault(w => w.InstalledGame.GameId == gameId);
            // Cancels a job that is running or waiting, or any job when forced.
            if (existGameWork?.IsWorking == true || forceCancel || existGameWork?.Status==UpdaterStatus.Waitting)
            {
                await Task.Run(() =>
                {
                    ClearAll(gameId);
                });
            }
        }

        private string GetStatusText(string gameId, UpdaterStatus status)
        {
            if (string.IsNullOrEmpty(gameId)) return string.Empty;

            string text = string.Empty;

            switch (status)
            {
                case UpdaterStatus.Start: text = ApplicationLanguages.Translate("game_task_car_downloading"); break;
                case UpdaterStatus.Waitting: text = ApplicationLanguages.Translate("game_task_car_waittintg"); break;
                case UpdaterStatus.Paused: text = ApplicationLanguages.Translate("game_task_car_pause"); break;
                default: break;
            }

            // For a non-empty id, the result is never empty; an unlisted status still gives the id
            // and a space, for example "g1 ".
            return string.Concat(gameId, " ", text);
        }
    }
}
