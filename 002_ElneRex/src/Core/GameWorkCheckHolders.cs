using System;
using System.IO;
using Fenberia.Data;
using Fenberia.Data.Models.Games;

namespace Core
{
    /// <summary>
    /// Proxies GameWorkManager.AddGameWork uses to refuse an install into a folder that cannot
    /// hold it, and to find a work already queued.
    /// </summary>
    internal sealed class GameNameClosure
    {
        public GameWork TargetGame;

        internal bool MatchesGame(GameWork work)
        {
            return work.InstalledGame?.GameId == TargetGame.InstalledGame?.GameId;
        }
    }

    internal sealed class InstallStatusMatcher
    {
        internal static readonly InstallStatusMatcher Instance3 = new InstallStatusMatcher();

        internal bool IsStatusMatch(UpdaterStatus status)
        {
            return status == UpdaterStatus.Install;
        }
    }

    internal sealed class InstalledGameReader
    {
        internal static Game Call(GameWork work)
        {
            return work.InstalledGame;
        }
    }

    internal sealed class InstallPathReader
    {
        internal static string Call(Game game)
        {
            return game?.InstallPath;
        }
    }

    internal sealed class PathRootReader
    {
        internal static string Call(string path)
        {
            return string.IsNullOrEmpty(path) ? null : Path.GetPathRoot(path);
        }
    }

    internal sealed class MissingDriveChecker
    {
        /// <summary>True when the drive (root) is missing.</summary>
        internal static bool Invoke(string root)
        {
            return string.IsNullOrEmpty(root) || !Directory.Exists(root);
        }
    }

    internal sealed class PathIsFileChecker
    {
        /// <summary>True when the install path names a file, not a folder.</summary>
        internal static bool Call(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }
    }
}
