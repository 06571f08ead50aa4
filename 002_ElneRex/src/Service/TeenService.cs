/*
 * Decides whether a game is blocked at the current local hour from a weekly 168-character hour
 * mask fetched through LauncherService, and exposes the launcher's teen-time URI. One shared
 * instance is built in the static constructor, so the launcher info is read once when the type is
 * first used.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data;

namespace ElneRex.Service
{
    public class TeenService
    {
        /// <summary>
        /// Maps each day of the week to its 24-bit hour mask; it is cleared and rebuilt on every
        /// GetGameIsBlocked call.
        /// </summary>
        private Dictionary<DayOfWeek, Int32> TeenDictionary;
        private string _teenTimeUri;
        private static TeenService _instance;

        static TeenService()
        {
            Instance = new TeenService();
        }

        public TeenService()
        {
            TeenDictionary = new Dictionary<DayOfWeek, int>();
            
            Launcher launcher = LauncherService.Instance.GetLauncherInfomation();
            if (launcher == null || String.IsNullOrEmpty(launcher.TeenTimeUri))
            {
                _teenTimeUri = String.Empty;
            } else
                _teenTimeUri = launcher.TeenTimeUri;
        }

        public static TeenService Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }

        public string Uri
        {
            get { return _teenTimeUri; }
        }

        /// <summary>
        /// Returns true (blocked) when the data is missing, has the wrong length or fails to parse;
        /// it returns false only when the current hour's bit is clear.
        /// </summary>
        public async Task<bool> GetGameIsBlocked(string gameAppId)
        {
            string json = await LauncherService.Instance.GetTeenTimeBlockDay(gameAppId);
            if (String.IsNullOrEmpty(json) || json.Length != 168)
            {
                LogService.Instance.Debug("Invalid teen time data. gameAppId : " + gameAppId);
                return true;
            }

            try
            {
                TeenDictionary.Clear();
                // Moves the last 24-character day block to the front, so that block 0 lines up
                // with DayOfWeek.Sunday (value 0).
                string result = String.Concat(json.Substring(144, 24), json.Substring(0, 144));

                DateTime now;
                for (DayOfWeek i = DayOfWeek.Sunday; i <= DayOfWeek.Saturday; i++) 
                {
                    // Parses each 24-character block as base 2; a character other than 0 or 1
                    // throws, which the catch turns into a blocked result.
                    TeenDictionary.Add(i, Convert.ToInt32(result.Substring((int)i * 24, 24), 2));
                }

                now = DateTime.Now;
                int dayBlockHours;
                if (TeenDictionary.TryGetValue(now.DayOfWeek, out dayBlockHours))
                {
                    // Character 0 of a block is the highest of the 24 bits, so hour h maps to
                    // 0x800000 >> h; for example, 13:00 gives 0x400, the bit from character 13.
                    int blockHour = 0x800000 >> now.Hour;
                    if ((dayBlockHours & blockHour) == 0)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
            }
            return true;
        }
    }
}
