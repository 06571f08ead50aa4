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
    internal sealed class SharedHolder030 { internal static IGameUpdater Call(Game game) { return game.Updater; } }
    internal sealed class IvoryHarbor { internal static void Call(GameWork work, IGameUpdater updater) { work.Updater = updater; } }
    internal sealed class InstanceHolder1067 { internal static Game Call(GameGroup group) { return group.SelectedGame; } }
    internal sealed class DefaultHolder125 { internal static NcStreamerRemoteManager Invoke() { return NcStreamerRemoteManager.Instance; } }
    internal sealed class InstanceHolder77 { internal static bool Call(NcStreamerRemoteManager manager) { return manager.IsConnected; } }
    internal sealed class Holder1353 { internal static MPlayerAgentManager Invoke() { return MPlayerAgentManager.Instance; } }
    internal sealed class InstanceHolder1172 { internal static void Call(MPlayerAgentManager manager, StartGameResponseCodes code) { manager.StartGameResponseCode = code; } }
}
