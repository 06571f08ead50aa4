/*
 * Decides whether a game is blocked right now by its teen play schedule, fetched from the current
 * game updater as a 48-character string. The string is split into seven hex values, one per
 * weekday, then checked against the current hour and weekday. A missing, wrongly sized or
 * unparsable schedule gives "not blocked".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Fenberia.Common;

using CodeDx;
using AldeNo2;
using Fenberia.Data;

namespace ElneRex.Services
{
	public class TeenService
    {
		/// <summary>
		/// Rebuilt on each check; holds one value per weekday parsed from six hex digits.
		/// </summary>
		Dictionary<DayOfWeek, int> WeeklySchedule = new Dictionary<DayOfWeek, int>();
		string _BaseUri;

        public TeenService()
        {
            Launcher l = GameUpdater.CurrentGameUpdater.CurrentGame.Launcher_Service;
            // A missing launcher or base URI leaves Uri empty rather than null.
            if (l == null || string.IsNullOrEmpty(l.BaseUri))
            {
                _BaseUri = string.Empty;
            }
            else
            {
                _BaseUri = l.BaseUri;
            }
        }

		public static TeenService Instance { get; private set; }

        public string Uri => _BaseUri;

		#region workaround for missing user_age_group

		public async Task<bool> GetGameIsBlocked(string gameAppId)
		{
			string summaryI = await GameUpdater.CurrentGameUpdater.GetTeenScheduleAsync(gameAppId);
			if (string.IsNullOrEmpty(summaryI) || summaryI.Length != 48)
			{
				L.log(CodeDx.Extensions.LogZone, "Invalid teen schedule for game: " + gameAppId);
				return false;
			}

			try
			{
				// Clearing first is needed because Add throws on a key left over from an earlier
				// call.
				WeeklySchedule.Clear();
				// Drops characters 21 to 26, leaving 42 characters: six hex digits for each of the
				// seven days, Sunday first.
				string schedule = summaryI.Substring(0, 21) + summaryI.Substring(27, 21);
				for (DayOfWeek day = DayOfWeek.Sunday; day <= DayOfWeek.Saturday; ++day)
					WeeklySchedule.Add(day, Convert.ToInt32(schedule.Substring((int)day * 6, 6), 16));

				DateTime now = DateTime.Now;
				int weekDayOverLimit;
				if (IsHourOverLimit(WeeklySchedule, now.Hour, out weekDayOverLimit))
				{
					// Sunday gives 256, Monday 128, and so on down to Saturday at 4; a clear bit
					// for today returns blocked.
					int weekdayLimitBit = 256 >> (int)now.DayOfWeek;
					if ((weekDayOverLimit & weekdayLimitBit) == 0)
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors such as non-hex digits end up here and fall through to not blocked.
				L.log(CodeDx.Extensions.LogZone, ex);
			}

			return false;
		}
		#endregion workaround for missing user_age_group
	}
}
