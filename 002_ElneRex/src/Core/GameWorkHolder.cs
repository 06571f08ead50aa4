/*
 * Keeps one shared GameWork in a static field, which stays null until assigned.
 */
using Fenberia.Data.Models.Games;

namespace Core
{
    internal sealed class GameWorkHolder
    {
        internal static GameWork CurrentGameWork;
    }
}
