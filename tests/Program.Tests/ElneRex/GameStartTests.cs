using System;
using System.IO;
using System.Threading.Tasks;
using ElneRex.Helpers;
using Fenberia.Data;
using Xunit;

namespace Program.Tests.ElneRex
{
    /// <summary>A start runs the game's program from its install folder with the game's arguments (GameRunningManager).</summary>
    public class GameStartTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        [Fact]
        public async Task StartRunsTheProgramWithTheGameArgumentsAndMarksTheGameRunning()
        {
            string program = Path.Combine(m_folder, "game.sh");
            File.WriteAllText(program, "#!/bin/sh\necho \"$@\" > started.txt\n");
            File.SetUnixFileMode(program, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var game = new Game { GameId = "G", InstallPath = m_folder, ExeFileName = "game.sh", ExeArgument = "-server 1" };

            GameRunningManager.Instance.StartGame(game);

            string started = Path.Combine(m_folder, "started.txt");
            for (int i = 0; i < 100 && (!File.Exists(started) || new FileInfo(started).Length == 0); i++)
                await Task.Delay(100);
            Assert.Equal("-server 1", File.ReadAllText(started).Trim());
            Assert.True(game.IsRunning);
        }

        [Fact]
        public void MissingProgramIsReportedAndTheGameStaysStopped()
        {
            var game = new Game { GameId = "G", InstallPath = m_folder, ExeFileName = "missing.exe" };

            Assert.Throws<FileNotFoundException>(() => GameRunningManager.Instance.StartGame(game));
            Assert.False(game.IsRunning);
        }
    }
}
