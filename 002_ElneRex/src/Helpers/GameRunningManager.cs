/*
 * Tracks which games in the supplied game groups have a live process, and reacts when they start
 * or stop. Init stores the groups and an activity logger, seeds the running list by scanning
 * installed games whose process name is live, and starts a background monitor thread. A launch
 * goes through StartGame, which spawns the program and sets IsRunning, and then ConfirmGameStart,
 * which refuses a second game with the same process name, logs the start, applies the after-start
 * setting and adds the game to the running list three seconds later on its own thread. The monitor
 * thread polls the listed games' processes, removes and logs those that are gone, and applies the
 * after-end setting once nothing is running or pending.
 */
using Fenberia.Data;
using Fenberia.Data.Common;
using Fenberia.Data.Enums;
using ElneRex.Settings;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ElneRex.Services.GameActivity;
using AldeNo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElneRex.Helpers
{
    public class GameRunningManager
    {
        #region Fields
        /// <summary>
        /// Single shared instance holding all state, so Init must run before ConfirmGameStart,
        /// which uses gameGroups and runningGames without null checks.
        /// </summary>
        private static readonly GameRunningManager _instance = new GameRunningManager();
        public static GameRunningManager Instance
        {
            get => _instance;
        }

        public static string RunGameStarted;

        public static string RunGameStopped;

        /// <summary>
        /// Source for both the initial process scan and ConfirmGameStart's lookup by game code.
        /// </summary>
        private IList<GameGroup> gameGroups;

        /// <summary>
        /// Null when Init got no groups, because GetRunningGames returns null then; in that state
        /// adds and removes are skipped and the monitor only sleeps.
        /// </summary>
        private IList<Game> runningGames;

        /// <summary>Guards runningGames: the confirm thread adds to it while the monitor thread reads and removes.</summary>
        private readonly object runningGamesLock = new object();

        /// <summary>
        /// Game codes launched but not yet confirmed; set back to null rather than left empty once
        /// the last one is released, and HasPendingGames treats both as none.
        /// </summary>
        private List<string> pendingGames;
        public bool HasPendingGames
        {
            get
            {
                if (pendingGames == null || pendingGames.Count == 0)
                {
                    return false;
                }
                return true;
            }
        }
        

        /// <summary>
        /// Set true by ConfirmGameStart and cleared by its delayed thread three seconds later.
        /// </summary>
        private bool isStartingGame = false;

        private IGameActivityLogger gameActivityLogger;

        /// <summary>
        /// During the three seconds after a confirm this returns false even when other games are
        /// already listed.
        /// </summary>
        public bool IsRunningAnyGame
        {
            get
            {
                if (isStartingGame)
                {
                    return false;
                }
                if(runningGames == null)
                {
                    return false;
                }
                return runningGames.Any();
            }
        }

        /// <summary>
        /// Handlers receive the manager's own runningGames list and are raised from the confirm
        /// thread or the monitor thread, not the dispatcher.
        /// </summary>
        public event EventHandler<IList<Game>> RunningGamesChanged;
        private void onRunningGamesChanged(IList<Game> games)
        {
            if (RunningGamesChanged == null)
            {
                return;
            }
            RunningGamesChanged(this, games);
        }



        #endregion        
        /// <summary>
        /// Clears the stop flag so a call after DeInit runs a fresh loop; each call starts another
        /// monitor thread.
        /// </summary>
        public void Init(IList<GameGroup> gameGroups, IGameActivityLogger logger)
        {
            monitorThreadStop = false;

            this.gameGroups = gameGroups;

            gameActivityLogger = logger;

            initRunningGames();

            InitMonitorThread();
        }

        /// <summary>
        /// Returns false before Init or when Init got no groups.
        /// </summary>
        public bool IsRunningGame(string gameId)
        {
            if (runningGames == null)
            {
                return false;
            }
            // Stored games are compared by their code (GetCode), so gameId must
            // be a game code too.
            return (runningGames.Any(d => d.GetCode() == gameId));
        }

        private void initRunningGames()
        {
            runningGames = GetRunningGames();
        }

        /// <summary>
        /// Runs on the delayed confirm thread; a game already listed is skipped, so a repeat
        /// confirm adds no duplicate, and its pending entry is released before it is added.
        /// </summary>
        private void onIsRunningGameChanged(Game game)
        {
            if (runningGames == null)
            {
                return;
            }
            if (runningGames.Contains(game))
            {
                return;
            }
            ReleasePendingGame(game.GetCode());
            lock (runningGamesLock) runningGames.Add(game);
            onRunningGamesChanged(runningGames);
        }

        /// <summary>
        /// Called by the monitor thread for each game whose process is gone; the event fires only
        /// if the game was listed.
        /// </summary>
        private void onIsNotRunningGame(Game game)
        {
            if (runningGames == null)
            {
                return;
            }
            if (!runningGames.Contains(game))
            {
                return;
            }

            lock (runningGamesLock) runningGames.Remove(game);
            onRunningGamesChanged(runningGames);
        }



        /// <summary>
        /// Only sets the flag; the loop exits at its next check, after at most one three-second
        /// sleep, and runningGames is left as it is.
        /// </summary>
        public void DeInit()
        {
            monitorThreadStop = true;
        }

        /// <summary>
        /// Use this function to inform the GameRunningManager that a game is going to be
        /// started. The GameRunningManager will regard this game as "running" not until
        /// ConfirmGameStart is called to make sure there is one instance of the game 
        /// booting during waiting period for the confirm.
        /// </summary>
        /// <param name="gameId"></param>
        public void AddPendingGame(string gameId)
        {
            #region Validation
            if (string.IsNullOrEmpty(gameId))
            {
                return;
            }
            #endregion

            // The first id creates the list, later ids are added once each.
            if (pendingGames == null)
            {
                pendingGames = new List<string>();
                pendingGames.Add(gameId);
            }
            else
            {
                if (!pendingGames.Contains(gameId))
                {
                    pendingGames.Add(gameId);
                }
            }
        }

        /// <summary>
        /// Unknown or empty ids are ignored; removing the last id sets the list back to null.
        /// </summary>
        public void ReleasePendingGame(string gameId)
        {
            #region Validation
            if (string.IsNullOrEmpty(gameId))
            {
                return;
            }
            #endregion

            if (pendingGames != null)
            {
                if (pendingGames.Contains(gameId))
                {
                    pendingGames.Remove(gameId);
                    if (pendingGames.Count == 0)
                    {
                        pendingGames = null;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the game by code across all groups and throws InvalidOperationException if it is
        /// missing or not marked running, so StartGame must come first. Returns false and shows the
        /// already-running error when the process name is empty or a listed game shares it.
        /// </summary>
        public async Task<bool> ConfirmGameStart(string gameId)
        {
            Game game = gameGroups.SelectMany(d => d.Games).FirstOrDefault(d => d.GetCode() == gameId);
            if (game == null || !game.IsRunning)
            {
                throw new InvalidOperationException();
            }
            isStartingGame = true;
            Messenger.Default.Send(NCLauncherClientMessages.REFRESH_RUNNING_GAME_TIME);

            string processName = game?.ProcessName ?? string.Empty;
            // For example, with a listed game whose process name is "game", a different game that
            // also uses "game" is refused even though its code differs.
            if (string.IsNullOrEmpty(processName) || runningGames.Any(d => d.ProcessName == game.ProcessName))
            {
                DispatcherHelper.RunAsync(async () =>
                {
                    await PopupHelper.ShowLauncherErrorAsync(NCLauncherError.NCLAUNCHER_ERROR_GAME_ALREADY_RUNNING, "", false, null);
                });
                AldeNo.Logger.Instance.Debug(string.Format("Game start refused-->{0}, running-->{1}",
                    game?.ProcessName,
                    runningGames.Any(d => d.ProcessName == (game?.ProcessName ?? string.Empty))));
                return false;
            }

            gameActivityLogger.Log(NCLauncherGameActivity.GameStart, game.GetCode(), game, null);

            // The game joins the list only after three seconds; listed at once, the monitor would
            // drop it as stopped if its process is not yet visible by that name.
            new Thread(() =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(3));
                isStartingGame = false;
                onIsRunningGameChanged(game);
            }).Start();

            // The after-start action runs right away on the calling thread, not after the delay.
            dealWithGameStarted();
            return true;
        }

        /// <summary>
        /// Maps the StateAfterGameStart setting onto StartMode; any other value sends nothing.
        /// </summary>
        private void dealWithGameStarted()
        {
            switch (AppSettings.StateAfterGameStart)
            {
                case (int)StartMode.Minimize:
                    DispatcherHelper.RunAsync(() =>
                    {
                        Messenger.Default.Send(NCLauncherClientMessages.WINDOW_MINIMIZE_ACTION);
                    });
                    break;
                case (int)StartMode.HideToTray:
                    DispatcherHelper.RunAsync(() =>
                    {
                        Messenger.Default.Send(NCLauncherClientMessages.WINDOW_HIDE_ACTION);
                    });
                    break;
                case (int)StartMode.LockCompute:
                    DispatcherHelper.RunAsync(() =>
                    {
                        Messenger.Default.Send(NCLauncherClientMessages.LOCK_COMPUTE_MODE);
                    });
                    break;
            }
        }

        #region Monitor Thread

        private Thread monitorThread;
        private void InitMonitorThread()
        {
            monitorThread = new Thread(MonitorThread);
            monitorThread.Start();
        }

        private bool monitorThreadStop = false;
        /// <summary>
        /// Sleeps three seconds when idle or when no game stopped, and half a second after handling
        /// stops.
        /// </summary>
        private void MonitorThread()
        {
            while (true)
            {
                if (monitorThreadStop)
                {
                    break;
                }
                if (runningGames == null)
                {
                    Thread.Sleep(3000);
                    continue;
                }
                //1.running games whose process is gone
                List<Game> stoppedGames;
                // The snapshot is taken under the lock so the confirm thread's Add cannot change
                // the list during enumeration.
                lock (runningGamesLock) stoppedGames = runningGames
                    .Select(d => new Tuple<Game, bool>(d, IsProcessRunning(d?.ProcessName ?? string.Empty)))
                    .Where(d => !d.Item2)
                    .Select(d => d.Item1).ToList();
                //no stopped games, continue
                if (!stoppedGames.Any())
                {
                    Thread.Sleep(3000);
                    continue;
                }

                // Only the first stopped game's name is logged here; each one is logged again
                // inside the dispatcher call.
                AldeNo.Logger.Instance.Debug(string.Format("Game name-->{0}", stoppedGames.First().ProcessName));

                //2.handle the stopped games.
                foreach (var gameItem in stoppedGames)
                {
                    onIsNotRunningGame(gameItem);
                    gameActivityLogger.Log(NCLauncherGameActivity.GameStop,
                    gameItem.GetCode(), gameItem, null);
                    // IsRunning is cleared on the dispatcher, so it can still read true briefly
                    // after the game has left runningGames.
                    DispatcherHelper.RunAsync(() =>
                    {
                        gameItem.IsRunning = false;
                        Messenger.Default.Send(NCLauncherClientMessages.REFRESH_RUNNING_GAME_TIME);
                        AldeNo.Logger.Instance.Debug(string.Format("Game stopped-->{0}", gameItem.GetCode()));
                    });
                }

                // A launched but unconfirmed game keeps this from firing, so the launcher does not
                // close or shut down between launch and confirm. Because the check follows handled
                // stops only, the action fires once each time the last game stops.
                if (!runningGames.Any())
                {
                    if (!HasPendingGames)
                    {
                        dealWithNoRunningGames();
                    }
                }
                //3.wait for 0.5 second
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Maps the StateAfterGameEnd setting onto QuitMode; any other value sends nothing.
        /// </summary>
        private void dealWithNoRunningGames()
        {
            switch(AppSettings.StateAfterGameEnd)
            {
                case (int)QuitMode.ExitNCClient:
                    DispatcherHelper.RunAsync(() =>
                    {
                        Messenger.Default.Send(NCLauncherClientMessages.WINDOW_CLOSE_ACTION);
                    });
                    break;
                case (int)QuitMode.LockCompute:
                    DispatcherHelper.RunAsync(() =>
                    {
                        Messenger.Default.Send(NCLauncherClientMessages.LOCK_COMPUTE_MODE);
                    });
                    break;
                case (int)QuitMode.Shutdown:
                    DispatcherHelper.RunAsync(() =>
                    {
                        Messenger.Default.Send(NCLauncherClientMessages.SHUTDOWN_COMPUTE_MODE);
                    });
                    break;
            }
        }
        #endregion
        #region Helpers

        //make the initial runningGames.
        public IList<Game> GetRunningGames()
        {
            if(gameGroups == null || !gameGroups.Any())
            {
                return null;
            }
            var runningGames = gameGroups.SelectMany(x => x.Games)
                .Select(x => new Tuple<Game, bool>(x, x.IsInstalled))
                .Where(x => x.Item2)
                .Select(x => new Tuple<Tuple<Game, bool>, bool>(x, IsProcessRunning(x.Item1.ProcessName)))
                .Where(x => x.Item2)
                .Select(x => x.Item1.Item1)
                .ToList();

            foreach (var game in runningGames)
            {
                game.IsRunning = true;
            }

            return runningGames;
        }

        /// <summary>
        /// True if any process of that name exists, whoever started it.
        /// </summary>
        private static bool IsProcessRunning(string processName)
        {
            return Process.GetProcessesByName(processName).Any();
        }
        #endregion

        /// <summary>
        /// Starts the game's program from its install folder with the game's arguments and marks
        /// the game running, so ConfirmGameStart can confirm it. A missing program throws
        /// FileNotFoundException.
        /// </summary>
        public void StartGame(Game game)
        {
            // Null parts become empty strings; for example InstallPath "Games\Alpha" and
            // ExeFileName "alpha.exe" give "Games\Alpha\alpha.exe".
            string exePath = System.IO.Path.Combine(game.InstallPath ?? string.Empty, game.ExeFileName ?? string.Empty);
            if (!System.IO.File.Exists(exePath))
            {
                throw new System.IO.FileNotFoundException(null, exePath);
            }
            // Launches the executable directly with the install folder as working directory; the
            // game is not added to runningGames or pendingGames here.
            Process.Start(new ProcessStartInfo(exePath, game.ExeArgument ?? string.Empty) { WorkingDirectory = game.InstallPath, UseShellExecute = false });
            // Marking it running is what lets ConfirmGameStart pass its IsRunning check.
            game.IsRunning = true;
        }
    }
}
