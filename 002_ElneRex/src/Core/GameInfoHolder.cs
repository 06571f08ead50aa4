/*
 * Keeps one shared GameInfo in a static field, which stays null until assigned.
 */
using Fenberia.Data;

namespace Core
{
    internal sealed class GameInfoHolder
    {
        internal static GameInfo CurrentGameInfo;
    }
}
