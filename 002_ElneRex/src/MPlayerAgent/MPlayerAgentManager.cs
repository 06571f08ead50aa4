/*
 * Connects the launcher to a local agent reached through a remote object on AgentPort, and answers
 * the agent's start-game requests. ExecuteAgent gets a token and launcher info, validates them,
 * re-registers event handlers and turns the remote on. Disconnected clears IsConnected and unhooks
 * the handlers, so the next ExecuteAgent call sets them up again. A StartGameReceived event maps
 * the requested app id to a game service, then either replies at once or marks StartGameProcess as
 * processing and forwards the request through the MVVM Light messenger. A later assignment to
 * StartGameResponseCode sends the final reply and updates the launcher's RunningGameService, with
 * StartGameProcess's IsProcessing and AppId tying each request to that reply.
 */
using MPlayerAgentRemoteNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Data.Models.NPData;
using AldeNo;
using Fenberia.Data;
using ElneRex.Models.MPlayer;
using GalaSoft.MvvmLight.Messaging;
using GameInfoService;

namespace ElneRex.MPlayerAgent
{
    public class MPlayerAgentManager
    {
        #region [필드]
        private static MPlayerAgentManager _instance;
        /// <summary>
        /// Created when the type is initialized and returned by Instance; the constructor is still
        /// public, so other instances can exist, each with its own remote and StartGameProcess.
        /// </summary>
        private static readonly MPlayerAgentManager _mplayerAgentManager = new MPlayerAgentManager();
        /// <summary>
        /// Created lazily by GetMPlayerAgentRemote and never replaced afterwards, so handlers are
        /// always added to and removed from the same object.
        /// </summary>
        private MPlayerAgentRemote _mplayerAgentRemote;
        private StartGameResponseCodes _startGameResponseCode;
        /// <summary>
        /// The same delegate is added in RegistMPlayerAgentHandler and removed in
        /// ReleaseMPlayerAgentHandler.
        /// </summary>
        private EventHandler<StartGameEventArgs> _startGameEventHandler;
        private StartGameProcess _startGameProcess;
        private bool _isConnected;
        /// <summary>
        /// Client identifier passed to GetTokenAsync in ValidateToken.
        /// </summary>
        private readonly string GAME_SERVICE_CLIENT = "LAU5a99dbd00e9dfa4ed33b2f";

        /// <summary>The local agent's port.</summary>
        public static int AgentPort { get; set; } = 5440;
        #endregion

        #region [생성자]
        /// <summary>
        /// Only binds the start-game delegate; nothing is attached to the remote until
        /// RegistMPlayerAgentHandler runs.
        /// </summary>
        public MPlayerAgentManager()
        {
            _startGameEventHandler += MPlayerAgentManager_StartGame;
        }
        #endregion

        #region [속성]
        /// <summary>
        /// Created on first read, so callers get a non-null object that lasts as long as the
        /// manager.
        /// </summary>
        public StartGameProcess StartGameProcess
        {
            get
            {
                if (_startGameProcess == null)
                {
                    _startGameProcess = new StartGameProcess();
                }

                return _startGameProcess;
            }
        }

        public StartGameResponseCodes StartGameResponseCode
        {
            get
            {
                return _startGameResponseCode;
            }
            set
            {
                _startGameResponseCode = value;

                // The task is not awaited. The reply to the agent is sent synchronously before the
                // first await, but when AppId is set the service lookup can finish after the
                // setter returns, and exceptions from the task are not observed here.
                Task startGameTask = StartGameProcessStatusChangedAsync();
            }
        }

        private async Task StartGameProcessStatusChangedAsync()
        {
            Logger.Instance.Info($"[StartGameProcessStatusChangedAsync.100] IsProcessing[{StartGameProcess.IsProcessing}] StartGameResponseCode[{(int)_startGameResponseCode}]");

            // A response goes to the agent only while a start request is being processed. Any code
            // other than PendingStartGame clears the flag first, so a later code is not reported for the
            // same request.
            if (StartGameProcess.IsProcessing)
            {
                if (_startGameResponseCode != StartGameResponseCodes.PendingStartGame)
                {
                    ReleaseProcessingStartGameStatus();
                }

                SendStartGameResponse(StartGameProcess.AppId, _startGameResponseCode);
            }

            // With Undefined, RunningGameService keeps its previous value.
            if (_startGameResponseCode == StartGameResponseCodes.Undefined)
            {
                return;
            }

            string gameService = string.Empty;

            // With no recorded AppId, the service comes from the default game of the selected game
            // group; it is empty if either the group or the game is missing.
            if (StartGameProcess.AppId == null)
            {
                GameGroup gameGroup = GameInfoManager.Instance.SelectedGameGroup;
                if (gameGroup == null)
                {
                    gameService = string.Empty;
                }
                else
                {
                    Game game = gameGroup.GetDefaultGame();
                    if (game == null)
                    {
                        gameService = string.Empty;
                    }
                    else
                    {
                        gameService = game.GetValue();
                    }
                }
            }
            else
            {
                // Otherwise it is the value of the first enabled game, across all groups, whose
                // Key equals AppId. AppId is not cleared when processing ends, so later codes
                // still resolve against the last requested game.
                IList<GameGroup> gameGroups = await GameInfoManager.Instance.GetGameGroupsAsync(true, GameGroupFilter.All);
                Game game = gameGroups.SelectMany(x => x.Games).FirstOrDefault(IsStartingGame);
                if (game == null)
                {
                    gameService = string.Empty;
                }
                else
                {
                    gameService = game.GetValue();
                }
            }

            // An empty string is stored when no game matched.
            GmfLauncherInfo.Instance.RunningGameService = gameService;
        }

        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
            private set
            {
                _isConnected = value;
            }
        }

        public static MPlayerAgentManager Instance
        {
            get
            {
                return _mplayerAgentManager;
            }
        }
        #endregion

        /// <summary>
        /// Release runs before register, so a handler is not attached twice on reconnect; any
        /// processing flag left over from a previous session is also cleared.
        /// </summary>
        private void ResetMPlayerAgentHandler()
        {
            ReleaseMPlayerAgentHandler();
            RegistMPlayerAgentHandler();
            StartGameProcess.IsProcessing = false;
        }
        private MPlayerAgentRemote GetMPlayerAgentRemote()
        {
            if (_mplayerAgentRemote == null)
            {
                _mplayerAgentRemote = new MPlayerAgentRemote(AgentPort);
            }

            return _mplayerAgentRemote;
        }
        private void RegistMPlayerAgentHandler()
        {
            MPlayerAgentRemote mplayerAgentRemote = GetMPlayerAgentRemote();

            mplayerAgentRemote.Connected += mplayerAgentRemote_Connected;
            mplayerAgentRemote.Disconnected += mplayerAgentRemote_Disconnected;
            mplayerAgentRemote.MessageReceived += mplayerAgentRemote_MPlayerMessage;
            mplayerAgentRemote.RemoteError += mplayerAgentRemote_Error;
            mplayerAgentRemote.StartGameReceived += _startGameEventHandler;
        }
        private void ReleaseMPlayerAgentHandler()
        {
            MPlayerAgentRemote mplayerAgentRemote = GetMPlayerAgentRemote();

            mplayerAgentRemote.Connected -= mplayerAgentRemote_Connected;
            mplayerAgentRemote.Disconnected -= mplayerAgentRemote_Disconnected;
            mplayerAgentRemote.MessageReceived -= mplayerAgentRemote_MPlayerMessage;
            mplayerAgentRemote.RemoteError -= mplayerAgentRemote_Error;
            mplayerAgentRemote.StartGameReceived -= _startGameEventHandler;
        }

        /// <summary>
        /// Returns true only when no request is being processed, no launch is under way, and the
        /// given service is not already running. For example, during a launch it returns false, and
        /// HandleStartGameAsync then answers PlayingGame or PendingStartGame.
        /// </summary>
        private bool CheckGameServiceConnection(string urlGameService)
        {
            if (!StartGameProcess.IsProcessing)
            {
                if (!GmfLauncherInfo.Instance.IsDuringGameStart)
                {
                    if (!GmfLauncherInfo.Instance.IsRunningGameService(urlGameService))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private async Task<string> GetGameServiceAsync(string gameKey)
        {
            string gameService = "";

            IList<GameGroup> gameGroups = await GameInfoManager.Instance.GetGameGroupsAsync(true, GameGroupFilter.All);
            // Keys are compared exactly with string.Equals, and disabled games with a matching key
            // are skipped.
            Game game = gameGroups.SelectMany(x => x.Games).FirstOrDefault(x => x.IsEnabled && string.Equals(x.Key, gameKey));
            if (game == null)
            {
                gameService = string.Empty;
            }
            else
            {
                gameService = game.GetValue();
            }

            return gameService;
        }

        /// <summary>
        /// The order is: find the service, reject unknown games, accept if nothing blocks,
        /// otherwise report playing or pending.
        /// </summary>
        private async Task HandleStartGameAsync(object sender, StartGameEventArgs e)
        {
            Logger.Instance.Info($"[HandleStartGameAsync.100] gcode[{e.StartGame.AppId}] IsProcessing[{StartGameProcess.IsProcessing}] IsDuringGameStart[{GmfLauncherInfo.Instance.IsDuringGameStart}]");

            string gameService = await GetGameServiceAsync(e.StartGame.AppId);

            // An unknown or disabled key, or a game whose value is empty, gets NotInstalledGame
            // without any change to StartGameProcess.
            if (string.IsNullOrEmpty(gameService))
            {
                Logger.Instance.Info($"[HandleStartGameAsync.200] gcode[{e.StartGame.AppId}] game service is not found");
                SendStartGameResponse(e.StartGame.AppId, StartGameResponseCodes.NotInstalledGame);
                return;
            }

            // No reply is sent for an accepted request here; it is sent when StartGameResponseCode
            // is later assigned.
            if (CheckGameServiceConnection(gameService))
            {
                StartGameProcess.AppId = e.StartGame.AppId;
                StartGameProcess.IsProcessing = true;
                Messenger.Default.Send<StartGame>(e.StartGame);
            }
            else if (GmfLauncherInfo.Instance.IsRunningGameService(gameService))
            {
                SendStartGameResponse(e.StartGame.AppId, StartGameResponseCodes.PlayingGame);
            }
            else
            {
                // Blocked but not running means another request or launch is in progress, so the
                // agent is told to wait.
                SendStartGameResponse(e.StartGame.AppId, StartGameResponseCodes.PendingStartGame);
            }
        }

        private void mplayerAgentRemote_Error(object sender, RemoteErrorEventArgs e)
        {
        }

        private void mplayerAgentRemote_MPlayerMessage(object sender, MPlayerMessageEventArgs e)
        {
        }

        private void mplayerAgentRemote_GameExited(object sender, EventArgs e)
        {
        }

        private void mplayerAgentRemote_ExitGame(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handlers are removed but the remote object is kept; ExecuteAgent then sees IsConnected
        /// as false and registers them again.
        /// </summary>
        private void mplayerAgentRemote_Disconnected(object sender, EventArgs e)
        {
            IsConnected = false;
            ReleaseMPlayerAgentHandler();
        }

        private void mplayerAgentRemote_Connected(object sender, EventArgs e)
        {
            IsConnected = true;
        }

        #region MPlayerAgent 실행
        public async Task<bool> ExecuteAgent()
        {
            return await ValidateToken();
        }

        /// <summary>
        /// When already connected, returns true without fetching a token. Otherwise handlers are
        /// reset before TurnOn so they are in place for its events. A missing token or launcher
        /// throws, while a token that fails validation returns false without calling TurnOn.
        /// </summary>
        private async Task<bool> ValidateToken()
        {
            if (IsConnected)
            {
                return true;
            }

            ResetMPlayerAgentHandler();

            TokenResult tokenResult = await GameInfoManager.Instance.GetTokenAsync(GAME_SERVICE_CLIENT, "");
            Launcher launcher = await GameInfoManager.Instance.GetLauncherAsync();

            if (tokenResult?.Token == null || launcher == null)
            {
                throw new Exception("Token or launcher information is not available.");
            }

            if (!TokenValidator.Validate(tokenResult.Token, 0, launcher.Code, launcher.Version))
            {
                return false;
            }

            // IsConnected becomes true only when the remote raises Connected, not at this point.
            GetMPlayerAgentRemote().TurnOn();
            return true;
        }

        /// <summary>
        /// Whatever TurnOff throws is swallowed, so the caller's shutdown carries on regardless.
        /// </summary>
        public void ExitAgent()
        {
            try
            {
                MPlayerAgentRemote mplayerAgentRemote = GetMPlayerAgentRemote();

                mplayerAgentRemote.TurnOff();
            }
            catch (Exception)
            {
                //skip
            }
        }
        #endregion

        /// <summary>
        /// Builds a StartGame message, putting the game code in AppId and the numeric response in
        /// Code. It is used both for immediate replies and for replies driven by
        /// StartGameResponseCode.
        /// </summary>
        private void SendStartGameResponse(string gameCode, StartGameResponseCodes responseCode)
        {
            MPlayerAgentRemote mplayerAgentRemote = GetMPlayerAgentRemote();

            Logger.Instance.Info($"[SendStartGameResponse.100] gcode[{gameCode}] responseCode[{(int)responseCode}]");

            StartGame startGame = new StartGame();
            startGame.AppId = gameCode;
            startGame.Code = (int)responseCode;

            mplayerAgentRemote.RequestStartGameResponse(startGame);
        }

        /// <summary>
        /// Clears only the flag; AppId is kept for the later RunningGameService lookup.
        /// </summary>
        public void ReleaseProcessingStartGameStatus()
        {
            StartGameProcess.IsProcessing = false;
        }

        /// <summary>
        /// The async void wrapper lets the Task-returning handler fit the event signature;
        /// exceptions from HandleStartGameAsync are not caught here.
        /// </summary>
        private async void MPlayerAgentManager_StartGame(object sender, StartGameEventArgs e)
        {
            await HandleStartGameAsync(sender, e);
        }

        /// <summary>
        /// Predicate for StartGameProcessStatusChangedAsync; it matches like GetGameServiceAsync,
        /// but against the recorded AppId.
        /// </summary>
        private bool IsStartingGame(Game game)
        {
            if (game.IsEnabled)
            {
                return string.Equals(game.Key, StartGameProcess.AppId);
            }

            return false;
        }
    }
}
