using System;
using System.Collections.Generic;
using System.Linq;
using Fenberia.Data;
using Fenberia.Data.Models;
using ElneRex.Settings;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies only the setting window's save (SettingWindowViewModel.LoadSetting) calls: the
    /// saved sign-in id, the streamer check, each game's auto update, and the steps that turn
    /// the installed games and their chosen languages into the saved GameSettings.
    /// </summary>
    internal sealed class LoginIdSettingWriter
    {
        internal static void Call(LauncherServiceLocator locator)
        {
            AppSettings.LoginId = locator.LoginResult?.Email ?? string.Empty;
        }
    }

    internal sealed class NotInternetCafeReader
    {
        /// <summary>Broadcasting is not offered in internet-cafe mode.</summary>
        internal static bool Invoke()
        {
            return !AppSettings.IsInternetCafe;
        }
    }

    internal sealed class GameUpdaterAutoUpdateWriter
    {
        internal static void Call(IGameUpdater updater, bool isAutoUpdate)
        {
            updater.IsAutoUpdate = isAutoUpdate;
        }
    }

    internal sealed class GameLanguagesFieldReader
    {
        internal static IList<CommonData> Invoke(SettingWindowViewModel vm)
        {
            return vm.GameLanguages;
        }
    }

    internal sealed class SettingSaveQuerySteps
    {
        internal static readonly SettingSaveQuerySteps Instance = new SettingSaveQuerySteps();

        internal string GetGameDisplayName(Game game)
        {
            return game.GameName;
        }

        internal string GetCommonDataCode(CommonData data)
        {
            return data.Code;
        }

        internal Tuple<Game, IEnumerable<CommonData>> CreateGameCommonDataPair(Game game, IEnumerable<CommonData> languages)
        {
            return Tuple.Create(game, languages);
        }

        internal IEnumerable<CommonData> SelectCommonData(Tuple<Game, IEnumerable<CommonData>> pair)
        {
            return pair.Item2.DefaultIfEmpty();
        }

        internal Tuple<Game, CommonData> CreateCommonDataSelection(Tuple<Game, IEnumerable<CommonData>> pair, CommonData language)
        {
            return Tuple.Create(pair.Item1, language);
        }

        internal Tuple<Game, string> CreateCommonDataLabel(Tuple<Game, CommonData> selection)
        {
            return Tuple.Create(selection.Item1, selection.Item2?.Value);
        }

        internal GameSetting CreateGameSetting(Tuple<Game, string> label)
        {
            return new GameSetting
            {
                GameId = label.Item1.GameId,
                Language = label.Item2,
                Is32Bit = AppSettings.LoadGameSetting(label.Item1.GameId)?.Is32Bit ?? false,
            };
        }

        internal IEnumerable<Game> SelectGroupGames(GameGroup group)
        {
            return group.Games;
        }
    }
}
