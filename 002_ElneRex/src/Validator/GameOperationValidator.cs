/*
 * Decides whether a game install, update, file check or start may go ahead. Each public entry
 * point passes its step, the game's flag, title and exe-path value to one private check, which
 * searches a static table of step and flag states. When a state matches, the answer comes from a
 * dialog shown through the global dialog manager. With no match, the task completes as true at
 * once.
 */
namespace ElneRex.Validator
{
    using Fenberia.Data;
    using Fenberia.Data.Enums;
    using ElneRex.Enums;
    using ElneRex.Models;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public static class GameOperationValidator
    {
        /// <summary>
        /// Must stay above the table, because static field initializers run in text order; moved
        /// below it, the entries would hold null roles.
        /// </summary>
        private static readonly IEnumerable<MyRoles> allowRoles = new List<MyRoles>
            {
                MyRoles.Operator
            };

        /// <summary>
        /// Each entry reads its menu text through a dynamic AppResources lookup, so a missing
        /// member throws while the type initializes, and every later validator call then fails.
        /// </summary>
        static readonly IEnumerable<GameOperationState> gameOperathionInfos = new List<GameOperationState>()
        {
            new GameOperationState()
            {
                // A state applies only when both Step and EnableFlag equal the requested values
                // exactly.
                Step = GameProcessSteps.ALL,
                EnableFlag = ExeEnableFlags.None,
                Message = new GameOperationMessage((string)((dynamic)new AppResources()).MenuItem_A, null)
            },
            new GameOperationState()
            {
                Step = GameProcessSteps.ALL,
                EnableFlag = ExeEnableFlags.None,
                Message = new GameOperationMessage((string)((dynamic)new AppResources()).MenuItem_A, null)
            },

            new GameOperationState()
            {
                Step = GameProcessSteps.ALL,
                EnableFlag = ExeEnableFlags.None,
                Message = new GameOperationMessage((string)((dynamic)new AppResources()).MenuItem_A, null)
            },

            new GameOperationState()
            {
                Step = GameProcessSteps.ALL,
                EnableFlag = ExeEnableFlags.None,
                Message = new GameOperationMessage((string)((dynamic)new AppResources()).MenuItem_B, allowRoles)
            },
            new GameOperationState()
            {
                Step = GameProcessSteps.ALL,
                EnableFlag = ExeEnableFlags.None,
                Message = new GameOperationMessage((string)((dynamic)new AppResources()).MenuItem_C, allowRoles)
            },
            new GameOperationState()
            {
                Step = GameProcessSteps.ALL,
                EnableFlag = ExeEnableFlags.None,
                Message = new GameOperationMessage((string)((dynamic)new AppResources()).MenuItem_D, null)
            },

            new GameOperationState()
            {
                Step = GameProcessSteps.ALL,
                EnableFlag = ExeEnableFlags.None,
                Message = new GameOperationMessage((string)((dynamic)new AppResources()).MenuItem_A, null)
            },
        };

        /// <summary>
        /// Reads game.Info without a null check, so a null game or Info throws before any state
        /// lookup.
        /// </summary>
        public static Task<bool> ValidateGameOperationToInstall(Game game)
        {
            return ValidateGameOperation(GameProcessSteps.INSTALL, game.Flag, game.Info.Title, game.IsExePath);
        }

        public static Task<bool> ValidateGameOperationToUpdate(Game game)
        {
            return ValidateGameOperation(GameProcessSteps.UPDATE, game.Flag, game.Info.Title, game.IsExePath);
        }

        public static Task<bool> ValidateGameOperationToFileCheck(Game game)
        {
            return ValidateGameOperation(GameProcessSteps.FILECHECK, game.Flag, game.Info.Title, game.IsExePath);
        }

        public static Task<bool> ValidateGameOperationToStart(Game game)
        {
            return ValidateGameOperation(GameProcessSteps.START, game.Flag, game.Info.Title, game.IsExePath);
        }

        /// <summary>
        /// Every shown caller sets enableFlag to game.IsExePath; it and showMessage go straight to
        /// the dialog manager.
        /// </summary>
        private static Task<bool> ValidateGameOperation(GameProcessSteps step, ExeEnableFlags flag, string showMessage, bool enableFlag = false)
        {
            // FirstOrDefault returns the first matching entry, so among entries with the same Step
            // and EnableFlag the earliest one wins.
            var info = gameOperathionInfos.FirstOrDefault(d => d.Step == step && d.EnableFlag == flag);

            // A completed true task keeps both paths awaitable; for example, a file check with no
            // matching state resolves to true without showing a dialog.
            return info != null ?
                AppGlobalStatic.DialogManager.ShowMessageAsync(info.BuildDialog(), enableFlag, showMessage) :
                Task.FromResult(true);
        }
    }
}
