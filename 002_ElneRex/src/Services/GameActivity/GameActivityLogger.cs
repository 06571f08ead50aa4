/*
 * Sends named activity events and error reports to Application Insights as string-to-string
 * property sets, and skips the send when the Insights instance is null. Log passes through to
 * Send, which starts from the activity id, game code and game name and then overlays any
 * caller-supplied values. ErrorLog builds its own fixed property set under a single event name.
 */
using System.Collections.Generic;
using Fenberia.Data;
using Fenberia.Data.Models;


namespace ElneRex.Services.GameActivity {
    public class GameActivityLogger : IGameActivityLogger {
        private static void Send(string actionName, string activityId, Game game, IDictionary<string, string> values)
        {
            var dict = new Dictionary<string, string>
            {
                { "AcivityId", activityId },
                { "GameCode", game.GetCode() },
                { "GameName", game.GameName }
            };

            if (values != null) {
                foreach(var item in values) {
                    // The indexer overwrites instead of throwing, so a caller value with a base
                    // key wins: passing "GameName" replaces the game's own name.
                    dict[item.Key] = item.Value;
                }
            }

            Fenberia.Infrastructure.AppInsights.Insights?.TrackEvent(actionName, dict);
        }

        public void Log(string actionName, string activityId, Fenberia.Data.Game game, IDictionary<string, string> values = null)
        {
            Send(actionName, activityId, game, values);

        }

        public void ErrorLog(ErrorData errorData)
        {
            const string actionName = "ErrorLogger";
            var errors = new Dictionary<string, string>();

            errors.Add("userID", errorData.UserId.ToString());
            errors.Add("AcivityId", errorData.ActivityId);
            // A null game is logged with an empty code rather than failing.
            errors.Add("GameCode", errorData.Game?.GetCode() ?? string.Empty);
            errors.Add("Info", errorData.Info);
            errors.Add("Reason", errorData.Reason);
            errors.Add("UpdaterStatus", errorData.UpdaterStatus.ToString());

            Fenberia.Infrastructure.AppInsights.Insights?.TrackEvent(actionName, errors);
        }
    }
}
