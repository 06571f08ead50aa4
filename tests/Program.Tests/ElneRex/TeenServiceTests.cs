using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElneRex.Service;
using Fenberia.Data;
using Xunit;

namespace Program.Tests.ElneRex
{
    [Collection("Launcher")]
    public class TeenServiceTests
    {
        // The schedule is 7 blocks of 24 hour marks, Monday first; '1' forbids play in that hour.
        private static string Schedule(char mark, char nowMark)
        {
            var chars = new string(mark, 168).ToCharArray();
            foreach (var time in new[] { DateTime.Now, DateTime.Now.AddHours(1) })
            {
                int block = time.DayOfWeek == DayOfWeek.Sunday ? 6 : (int)time.DayOfWeek - 1;
                chars[block * 24 + time.Hour] = nowMark;
            }
            return new string(chars);
        }

        private static async Task<bool> IsBlocked(string gameAppId, IDictionary<string, string> schedules)
        {
            using (var server = new TeenTimeServer.TeenTimeServer(schedules))
            {
                Launcher.Instance = new Launcher { TeenTimeUri = server.Uri };
                return await new TeenService().GetGameIsBlocked(gameAppId);
            }
        }

        [Fact]
        public async Task PlayIsBlockedInAForbiddenHour()
        {
            Assert.True(await IsBlocked("game1", new Dictionary<string, string> { ["game1"] = Schedule('0', '1') }));
        }

        [Fact]
        public async Task PlayIsAllowedInAnHourTheMaskLeavesOpen()
        {
            Assert.False(await IsBlocked("game1", new Dictionary<string, string> { ["game1"] = Schedule('1', '0') }));
        }

        [Fact]
        public async Task MissingOrMalformedScheduleBlocks()
        {
            var schedules = new Dictionary<string, string> { ["short"] = new string('0', 167), ["text"] = Schedule('x', '0') };

            Assert.True(await IsBlocked("unknown", schedules));
            Assert.True(await IsBlocked("short", schedules));
            Assert.True(await IsBlocked("text", schedules));
        }
    }
}
