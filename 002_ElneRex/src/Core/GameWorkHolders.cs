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
    internal sealed class InstanceHolder89
    {
        internal static GameWorkManager Invoke()
        {
            return GameWorkManager.Instance;
        }
    }

    internal sealed class SingletonHolder20
    {
        internal static IList<GameWork> Invoke(GameWorkManager manager)
        {
            return manager.GameWorks;
        }
    }

    internal sealed class SingletonHolder0094
    {
        internal static GameWork Invoke(GameWorkManager manager)
        {
            return manager.CurrentGameWork;
        }
    }

    internal sealed class SingletonHolder060
    {
        internal static void Invoke(GameWorkManager manager, GameWork work)
        {
            manager.CurrentGameWork = work;
        }
    }

    internal sealed class Holder81
    {
        internal static void Invoke(GameWorkManager manager, string gameId)
        {
            manager.RemoveGameWork(gameId);
        }
    }

    internal sealed class StaticHolder006
    {
        internal static Task Invoke(GameWorkManager manager, string gameId, bool forceCancel)
        {
            return manager.CancelGameWorkAsync(gameId, forceCancel);
        }
    }

    internal sealed class StaticHolder0832
    {
        internal static void Call(GameWorkManager manager, GameWork work, bool isConfirmed, bool forceRefresh)
        {
            manager.AddGameWork(work, isConfirmed, forceRefresh);
        }
    }

    internal sealed class InstanceHolder147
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

    internal sealed class SingletonHolder097
    {
        internal static Task<bool> Invoke(GameWorkManager manager)
        {
            return manager.ShowNoLastSelectedGameIdConfirmAsync();
        }
    }

    internal sealed class SingletonHolder1142
    {
        internal static string Call(GameWork work)
        {
            return work.GameId;
        }
    }

    internal sealed class InstanceHolder0897
    {
        internal static IEnumerable<UpdaterStatus> Call(GameWork work)
        {
            return work.UpdaterStatusList;
        }
    }

    internal sealed class DuskyHarbor2
    {
        internal static void Call(GameWork work, UpdaterStatus[] statuses)
        {
            work.UpdaterStatusList = statuses;
        }
    }

    internal sealed class Holder07
    {
        internal static GameWork Invoke()
        {
            return new GameWork();
        }
    }

    internal sealed class UpdaterStatusArrayFactory
    {
        internal static UpdaterStatus[] CreateArray(int length)
        {
            return new UpdaterStatus[length];
        }
    }
}
