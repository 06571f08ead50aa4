using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data.Models.Games;

namespace Fenberia.Data
{
    /// <summary>Keeps the launcher's game works: queues them, runs the current one, pauses, resumes and cancels them.</summary>
    public interface IGameWorkManager
    {
        IList<GameWork> GameWorks { get; }

        GameWork CurrentGameWork { get; }

        bool IsWorking { get; }

        void AddGameWork(GameWork addItem, bool needRemoveExistGameWork = false, bool forceAdd = false);

        void RemoveGameWork(string gameId);

        void ClearAll(string gameId = null);

        Task PauseGameWorkAsync(string gameId, bool forcePause = false);

        Task ResumeGameWorkAsync(string gameId);

        Task CancelGameWorkAsync(string gameId, bool forceCancel = false);

        Task LaunchGameAsync(string gameId);
    }
}
