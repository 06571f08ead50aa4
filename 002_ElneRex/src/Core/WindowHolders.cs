using System.Windows;
using Fenberia.Data;
using Fenberia.Data.Models.Games;
using ElneRex.Helpers;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies of a game's updater, the streamer and the agent manager.
    /// </summary>
    internal sealed class GameUpdaterReader { internal static IGameUpdater Call(Game game) { return game.Updater; } }
    internal sealed class GameWorkUpdaterWriter { internal static void Call(GameWork work, IGameUpdater updater) { work.Updater = updater; } }
    internal sealed class SelectedGameReader { internal static Game Call(GameGroup group) { return group.SelectedGame; } }
    internal sealed class StreamerRemoteManagerReader { internal static NcStreamerRemoteManager Invoke() { return NcStreamerRemoteManager.Instance; } }
    internal sealed class StreamerConnectedReader { internal static bool Call(NcStreamerRemoteManager manager) { return manager.IsConnected; } }
    internal sealed class MPlayerAgentManagerReader { internal static MPlayerAgentManager Invoke() { return MPlayerAgentManager.Instance; } }
    internal sealed class StartGameResponseCodeWriter { internal static void Call(MPlayerAgentManager manager, StartGameResponseCodes code) { manager.StartGameResponseCode = code; } }
}
