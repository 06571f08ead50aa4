/*
 * Sends game activity telemetry through AI.TrackEvent under the event name "GameActivity". The
 * action name, activity id and game id go in as properties, plus any extra values. Normal actions
 * and errors share one private path, and errors use the action name "Error".
 */
using System.Collections.Generic;
using ThirdPartyService;

namespace ElneRex.Sevice.GameActivity
{
    public class GameActivityLogger : IGameActivityLogger
    {
        public void Log(string actionName, string activityId, string gameId, IDictionary<string, string> values = null)
        {
            LogAction(actionName, activityId, gameId, values);
        }

        public void ErrorLog(string activityId, string gameId, IDictionary<string, string> values = null)
        {
            LogAction("Error", activityId, gameId, values);
        }

        private static void LogAction(string actionName, string activityId, string gameId, IDictionary<string, string> values)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("ActionName", actionName);
            // The activity id is stored under the key "GameType", not under an activity key.
            parameters.Add("GameType", activityId);
            parameters.Add("GameId", gameId);

            if (values != null)
            {
                foreach (var v in values)
                {
                    // Assigning through the indexer instead of calling Add means an extra value
                    // keyed "ActionName", "GameType" or "GameId" overwrites the base entry instead
                    // of throwing.
                    parameters[v.Key] = v.Value;
                }
            }

            AI.TrackEvent("GameActivity", parameters);
        }
    }
}
