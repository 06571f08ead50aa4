/*
 * Log records a named action and ErrorLog an error, each for an activity and game, with optional
 * key-value details.
 */
using System.Collections.Generic;

namespace ElneRex.Sevice.GameActivity
{
    public interface IGameActivityLogger
    {
        void Log(string actionName, string activityId, string gameId, IDictionary<string, string> values = null);
        void ErrorLog(string activityId, string gameId, IDictionary<string, string> values = null);
    }
}
