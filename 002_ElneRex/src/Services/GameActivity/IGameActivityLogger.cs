/*
 * Contract for logging named game activities by activity id and game, and for logging ErrorData
 * separately.
 */
using System.Collections.Generic;
using Fenberia.Data;
using Fenberia.Data.Models;

namespace ElneRex.Services.GameActivity
{
	public interface IGameActivityLogger
	{
		/// <summary>
		/// Extra values are optional and default to null.
		/// </summary>
		void Log(string actionName, string activityId, Game game, IDictionary<string, string> values = null);

		void ErrorLog(ErrorData errorData);
	}
}
