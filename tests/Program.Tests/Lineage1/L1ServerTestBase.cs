using System;
using System.IO;
using L1UpdateServer;

namespace Program.Tests.Lineage1
{
    /// <summary>
    /// A game folder at a fixed local timestamp and the stand-in L1 update server serving a temp folder.
    /// </summary>
    public abstract class L1ServerTestBase : IDisposable
    {
        protected const int LocalTimestamp = 1600000000;
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        protected readonly string m_root = Path.Combine(Path.GetTempPath(), "l1-" + Guid.NewGuid().ToString("N"));
        protected readonly string m_game;
        protected readonly UpdateServer m_server;

        protected L1ServerTestBase()
        {
            m_game = Directory.CreateDirectory(Path.Combine(m_root, "game")).FullName;
            File.WriteAllBytes(Path.Combine(m_game, "time.dat"), BitConverter.GetBytes(LocalTimestamp));
            File.WriteAllBytes(Path.Combine(m_game, "restime.dat"), BitConverter.GetBytes(LocalTimestamp));
            File.WriteAllBytes(Path.Combine(m_game, "serverid.dat"), BitConverter.GetBytes(0));
            m_server = new UpdateServer(Path.Combine(m_root, "server"));
            m_server.Start();
        }

        public void Dispose()
        {
            m_server.Dispose();
            try { Directory.Delete(m_root, true); } catch (IOException) { }
        }

        protected void Serve(string list, string name, string text, int timestamp)
        {
            string path = Path.Combine(m_root, "server", list, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime);
        }
    }
}
