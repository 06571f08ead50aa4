/*
 * Launches a game for a signed-in user. RunExecuteGameWorkAsync checks the id and token, finds the
 * matching Game in the data service's group list, and builds a launch command line with
 * BuildLaunchArgumentsAsync. It then runs the GameContext's ExecuteGame on a task. GameContext
 * holds the id, the resolved game and the command line, so every step reads the same state. The
 * private helpers quote arguments, start processes through the native CreateProcess wrapper,
 * locate the service executable and extend an environment search path.
 */
using Core;
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using Fenberia.Data.Models.Update;
using ElneRex.Settings;
using NP;
using NP.Sdk;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ElneRex.Helpers
{
    public partial class GameExecutor
    {
        public GameExecutor()
        {
        }

        /// <summary>
        /// Returns false for an empty id or token, or a null command line. It throws when no listed
        /// game matches the id. The command line is stored in context.Token and the launch runs off
        /// the caller's thread. Its boolean outcome is what the caller finally awaits.
        /// </summary>
        public static async Task<bool> RunExecuteGameWorkAsync(string gameId, string gameAuthnToken)
        {
            GameContext context = new GameContext();
            context.GameId = gameId;
            if (string.IsNullOrEmpty(context.GameId))
            {
                return false;
            }
            if (string.IsNullOrEmpty(gameAuthnToken))
            {
                return false;
            }
            // The game lists are grouped, so SelectMany flattens them before the search.
            // FirstOrDefault takes the first game whose Id equals the context's GameId.
            IList<GameGroup> gameGroups = await GlobalDataContainer.DataService.GetGameGroupListAsync(ResourceReader.ReadInt32(22436) != 0, RegionFilter.Default);
            context.Game = gameGroups.SelectMany(x => x.GameList).FirstOrDefault(context.MatchesGameId);
            if (context.Game == null)
            {
                throw new InvalidOperationException(context.GameId + EmbeddedStrings.ReadString(55755));
            }
            // Game must already be set here, because the arguments are built from the resolved
            // game and not from the id.
            context.Token = await BuildLaunchArgumentsAsync(context.Game, gameAuthnToken);
            if (context.Token == null)
            {
                return false;
            }
            return await Task.Factory.StartNew<bool>(context.ExecuteGame);
        }

        /// <summary>
        /// The repack configuration takes priority: when its .NET client flag is nonzero, the
        /// per-game overlay answer is used. Otherwise the debug setting decides, and any nonzero
        /// value counts as on.
        /// </summary>
        public static bool CheckUseOverlay(Game game)
        {
            if (SettingsContainer.RepackConfigSettings.UseClientExeDotNet() != 0)
            {
                return SettingsContainer.RepackConfigSettings.UseClientExeOverlayDotNet(game);
            }
            return DebugSettingsContainer.Settings.UseOverlay != 0;
        }

        /// <summary>
        /// Builds one space-joined command line and logs a masked copy of it. The order of
        /// additions is fixed: the token pair, the product, launcher, language, region and server
        /// values, optional mode, language and app arguments, optional user and region arguments,
        /// and the extra arguments last.
        /// </summary>
        private static async Task<string> BuildLaunchArgumentsAsync(Game game, string gameAuthnToken)
        {
            Launcher launcher = await GlobalDataContainer.DataService.GetLauncherAsync();
            ExecuteArguments executeArguments = GlobalDataContainer.DataService.GetExecuteArguments(game, launcher);
            List<string> arguments = new List<string>();
            // The authentication token is added twice, under two different argument names.
            arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(55790), gameAuthnToken));
            arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(2907), gameAuthnToken));
            arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(2863), executeArguments.ProductId));
            arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(2677), executeArguments.LauncherVersion));
            arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(2948), executeArguments.Language));
            arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(55811), executeArguments.RegionCode));
            arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(55836), executeArguments.ServerId));

            List<KeyValuePair<string, string>> modeInfo = game.GameInfo.GetInfo((GameInfoKind)ResourceReader.ReadInt32(22488));
            string mode = modeInfo != null ? modeInfo.FirstOrDefault(k => k.Key == EmbeddedStrings.ReadString(19291)).Value : null;
            // The mode argument is added only when the mode entry has exactly this value. A
            // missing entry gives null, which never matches.
            if (mode == EmbeddedStrings.ReadString(55851))
            {
                List<KeyValuePair<string, string>> templateInfo = game.GameInfo.GetInfo((GameInfoKind)ResourceReader.ReadInt32(22492));
                string template = templateInfo != null ? templateInfo.FirstOrDefault(k => k.Key == EmbeddedStrings.ReadString(55731)).Value : null;
                if (template == null)
                {
                    template = string.Empty;
                }
                List<KeyValuePair<string, string>> numberInfo = game.GameInfo.GetInfo((GameInfoKind)ResourceReader.ReadInt32(22496));
                string number = numberInfo != null ? numberInfo.FirstOrDefault(k => k.Key == EmbeddedStrings.ReadString(55744)).Value : null;
                if (number == null)
                {
                    // A missing number falls back to a fixed default string. int.Parse then throws
                    // FormatException if the stored number is not an integer.
                    number = EmbeddedStrings.ReadString(14423);
                }
                int value = int.Parse(number);
                // One placeholder in the template is rewritten before string.Format inserts the
                // parsed number. A missing template becomes empty, so it adds an empty argument.
                string modeArgument = string.Format(template.Replace(EmbeddedStrings.ReadString(55856), EmbeddedStrings.ReadString(9700)), value);
                arguments.Add(modeArgument);
            }

            List<KeyValuePair<string, string>> languageInfo = game.GameInfo.GetInfo((GameInfoKind)ResourceReader.ReadInt32(22500));
            // Language arguments are added only when the game carries language info. The formatted
            // argument also needs a non-empty language code.
            if (languageInfo != null && languageInfo.Any())
            {
                GameLanguage language = game.Language as GameLanguage;
                if (language != null && !string.IsNullOrEmpty(language.Code))
                {
                    KeyValuePair<string, string> languageTemplate = languageInfo.FirstOrDefault(k => k.Key == EmbeddedStrings.ReadString(55731));
                    string languageArgument = string.Format(languageTemplate.Value.Replace(EmbeddedStrings.ReadString(9695), EmbeddedStrings.ReadString(9700)), language.Code);
                    arguments.Add(languageArgument);
                }
                if (language != null)
                {
                    arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(55861), language.ToString()));
                    arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(55886), language.ToString()));
                }
            }
            arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(55913), game.AppId));

            GetUserProfileResult userProfile = await GlobalDataContainer.DataService.GetUserProfileAsync();
            if (userProfile != null)
            {
                arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(55934), userProfile.UserId));
            }
            if (game.RegionInfo != null)
            {
                string region = EnumHelper.GetDescription(game.RegionInfo.Region);
                arguments.Add(EncloseQuotes(EmbeddedStrings.ReadString(2842), region));
                if (!string.IsNullOrEmpty(game.RegionInfo.Arguments))
                {
                    // Region arguments are passed only when they contain the placeholder. The
                    // placeholder is then replaced by the region value, with the same string on
                    // both sides of it.
                    if (game.RegionInfo.Arguments.Contains(EmbeddedStrings.ReadString(9695)))
                    {
                        arguments.Add(game.RegionInfo.Arguments.Replace(EmbeddedStrings.ReadString(9695), EmbeddedStrings.ReadString(10903) + game.RegionInfo.Value + EmbeddedStrings.ReadString(10903)));
                    }
                }
            }
            // string.Join treats a null element as empty, so null ExtraArguments still yield a
            // trailing separator and not an exception.
            arguments.Add(game.ExtraArguments);
            string commandLine = string.Join(" ", arguments);
            // Every occurrence of the token is replaced with asterisks, but only in the logged
            // copy. The returned command line keeps the real token.
            string loggedCommandLine = string.IsNullOrEmpty(gameAuthnToken) ? commandLine : commandLine.Replace(gameAuthnToken, "****");
            NCLogging.Instance.Log(EmbeddedStrings.ReadString(55949) + loggedCommandLine);
            return commandLine;
        }

        /// <summary>
        /// Joins five pieces: a prefix, the composed argument name, a separator, the raw value and
        /// a closing string. The value itself is not escaped.
        /// </summary>
        private static string EncloseQuotes(string arg, string value)
        {
            string text = SdkCpp.ComposeCommandLine(arg);
            string[] parts = new string[5];
            parts[0] = EmbeddedStrings.ReadString(19229);
            parts[1] = text;
            parts[2] = EmbeddedStrings.ReadString(21789);
            parts[3] = value;
            parts[4] = EmbeddedStrings.ReadString(10903);
            return string.Concat(parts);
        }

        /// <summary>
        /// The integer form quotes only the composed name. For example, a composed name x with
        /// value 5 gives "x" 5.
        /// </summary>
        private static string EncloseQuotes(string arg, int value)
        {
            string arg2 = SdkCpp.ComposeCommandLine(arg);
            return string.Format("\"{0}\" {1}", arg2, value);
        }

        /// <summary>
        /// cb must hold the structure size before the native call reads it. The command line is the
        /// executable and the parameter joined by one space, with no added quoting. Any failure is
        /// reported as a plain Exception.
        /// </summary>
        private static ProcessInfomation CallCreateProcess(string exe, string parameter)
        {
            Fenberia.Controls.Helpers.ProcessInfomation processInfomation;
            processInfomation = new Fenberia.Controls.Helpers.ProcessInfomation();
            StartupInfo startupInfo = new StartupInfo();
            startupInfo.cb = Marshal.SizeOf(startupInfo);
            uint dwCreationFlags = 24u;
            string lpCommandLine = exe + " " + parameter;
            if (!Fenberia.Controls.Helpers.ProcessInfomation.CreateProcess(IntPtr.Zero, lpCommandLine, IntPtr.Zero, IntPtr.Zero, false, dwCreationFlags, IntPtr.Zero, null, ref startupInfo, ref processInfomation))
            {
                throw new Exception("CreateProcess failed");
            }
            return processInfomation;
        }

        /// <summary>
        /// Starts the client with hook switches that point at the process passed in. The switch set
        /// depends on isService. The information returned belongs to the newly created process, not
        /// to the one passed in.
        /// </summary>
        private static Fenberia.Controls.Helpers.ProcessInfomation CallCreateProcessWithToken(bool isService, string clientExe, Fenberia.Controls.Helpers.ProcessInfomation processInfomation, string cuid, uint isGM)
        {
            Fenberia.Controls.Helpers.ProcessInfomation processInfomation2;
            processInfomation2 = new Fenberia.Controls.Helpers.ProcessInfomation();
            StartupInfo startupInfo = new StartupInfo();
            startupInfo.cb = Marshal.SizeOf(startupInfo);
            uint dwCreationFlags = 24u;
            string text = "";
            if (isService)
            {
                text = clientExe + " /SPA_HOOKED /HOOK_LIB_RELATED_PID:" + processInfomation.dwProcessId;
            }
            else
            {
                text = clientExe + " /HOOK_LIB_PID:" + processInfomation.dwProcessId;
            }
            // The {n:X} formats write the two ids of the earlier process and this launcher's own
            // id in uppercase hex, so id 4660 becomes 1234. The session id goes through
            // EncryptUtil.WindowsProtect before it is placed on the command line.
            object[] arg = new object[]
            {
                processInfomation.dwProcessId,
                processInfomation.dwThreadId,
                Process.GetCurrentProcess().Id,
                cuid,
                isGM,
                EncryptUtil.WindowsProtect(AgentWebService.sid_)
            };
            string text2 = string.Format(" /HOOK_LIB_PID_IN_HEX:{0:X} /HOOK_LIB_TID_IN_HEX:{1:X} /BOOTSTRAP_CLIENT_PID_IN_HEX:{2:X} /CUID:{3} /IS_GM:{4} /SID:{5}", arg);
            string lpCommandLine = text + text2;
            if (!Fenberia.Controls.Helpers.ProcessInfomation.CreateProcess(IntPtr.Zero, lpCommandLine, IntPtr.Zero, IntPtr.Zero, false, dwCreationFlags, IntPtr.Zero, null, ref startupInfo, ref processInfomation2))
            {
                throw new Exception("CreateProcess failed");
            }
            return processInfomation2;
        }

        private static string GetServiceLocation()
        {
            // No separator is inserted, so the result is a valid path only when the application
            // location ends with one.
            return Files.GetAppLocation() + "NCLService3.exe";
        }

        private static void AddToEnvironmentPath(string directory)
        {
            // Reads the variable, splits it on a separator character taken from resources and
            // appends the directory only if no entry equals it exactly. The comparison is
            // case-sensitive. The change applies to this process's environment only.
            string path = Environment.GetEnvironmentVariable(EmbeddedStrings.ReadString(22264));
            string current = path;
            char[] separators = new char[1];
            separators[0] = (char)ResourceReader.ReadInt32(6904);
            if (!current.Split(separators).Contains(directory))
            {
                Environment.SetEnvironmentVariable(EmbeddedStrings.ReadString(22264), path + EmbeddedStrings.ReadString(17465) + directory);
            }
        }

        private sealed partial class GameContext
        {
            public string GameId;

            public Game Game;

            public string Token;

            /// <summary>
            /// The member holds a setting filter that the shown code never assigns.
            /// </summary>
            public Func<GameSetting, bool> GameSettingMatcher;

            public GameContext()
            {
            }

            internal bool MatchesGameId(Game game)
            {
                return game.Id == GameId;
            }

            /// <summary>
            /// Game must be resolved before this is called, since it dereferences Game.Id.
            /// </summary>
            internal bool MatchesGameSetting(GameSetting setting)
            {
                return setting.GameId == Game.Id;
            }
        }
    }
}
