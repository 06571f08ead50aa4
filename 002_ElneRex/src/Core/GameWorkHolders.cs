using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using ElneRex.Helpers;

namespace Core
{
    /// <summary>
    /// Proxies of GameWorkManager's queue and of a game work's fields.
    /// </summary>
    internal sealed class GameWorkManagerReader
    {
        internal static GameWorkManager Invoke()
        {
            return GameWorkManager.Instance;
        }
    }

    internal sealed class GameWorkListReader
    {
        internal static IList<GameWork> Invoke(GameWorkManager manager)
        {
            return manager.GameWorks;
        }
    }

    internal sealed class CurrentGameWorkReader
    {
        internal static GameWork Invoke(GameWorkManager manager)
        {
            return manager.CurrentGameWork;
        }
    }

    internal sealed class CurrentGameWorkWriter
    {
        internal static void Invoke(GameWorkManager manager, GameWork work)
        {
            manager.CurrentGameWork = work;
        }
    }

    internal sealed class RemoveGameWorkCaller
    {
        internal static void Invoke(GameWorkManager manager, string gameId)
        {
            manager.RemoveGameWork(gameId);
        }
    }

    internal sealed class CancelGameWorkCaller
    {
        internal static Task Invoke(GameWorkManager manager, string gameId, bool forceCancel)
        {
            return manager.CancelGameWorkAsync(gameId, forceCancel);
        }
    }

    internal sealed class AddGameWorkCaller
    {
        internal static void Call(GameWorkManager manager, GameWork work, bool isConfirmed, bool forceRefresh)
        {
            manager.AddGameWork(work, isConfirmed, forceRefresh);
        }
    }

    internal sealed class ShowAvailableGameConfirmCaller
    {
        internal static Task<bool> Call(GameWorkManager manager)
        {
            return manager.ShowAvailableGameRegardlessLastWorkConfirmAsync();
        }

        internal static Task<bool> Invoke(GameWorkManager manager)
        {
            return Call(manager);
        }
    }

    internal sealed class ShowNoSelectedGameConfirmCaller
    {
        internal static Task<bool> Invoke(GameWorkManager manager)
        {
            return manager.ShowNoLastSelectedGameIdConfirmAsync();
        }
    }
}
