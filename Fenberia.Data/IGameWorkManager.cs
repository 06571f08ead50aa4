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

        void AddGameWork(GameWork game, bool isConfirmed, bool forceRefresh);

        void RemoveGameWork(string gameId);

        void ClearAll(string workName);

        Task PauseGameWorkAsync(string gameId, bool skipNotify);

        Task ResumeGameWorkAsync(string gameId);

        Task CancelGameWorkAsync(string gameId, bool skipNotify);

        Task LaunchGameAsync(string gameId);
    }
}
