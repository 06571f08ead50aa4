using System.Collections.Generic;
using Fenberia.Data;
using Fenberia.Data.Models.Games;

namespace Core
{
    /// <summary>
    /// Proxies of a game work's fields.
    /// </summary>
    internal sealed class InstalledGameIdReader
    {
        internal static string Call(GameWork work)
        {
            return work.InstalledGame?.GameId;
        }
    }

    internal sealed class GameWorkStatusesReader
    {
        internal static IEnumerable<UpdaterStatus> Call(GameWork work)
        {
            return work.Statuses;
        }
    }

    internal sealed class GameWorkStatusesWriter
    {
        internal static void Call(GameWork work, UpdaterStatus[] statuses)
        {
            work.Statuses = statuses;
        }
    }

    internal sealed class GameWorkFactory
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
