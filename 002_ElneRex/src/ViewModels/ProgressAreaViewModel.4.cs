using Fenberia.Data;
using AldeNo;
using ElneRex.Enums;

namespace ElneRex.ViewModels
{
    public partial class ProgressAreaViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// Returns the New parameter only when all three hold: the game is installed, it needs an
        /// update, and the updater status is NeedToUpdate. Any other combination gives the Unknown
        /// value.
        /// </summary>
        private string GetCommonParameterName(IGameUpdater gameUpdater)
        {
            if (!gameUpdater.IsGameInstalled() || !gameUpdater.IsNeedToUpdateGame()
                                     || gameUpdater.UpdaterStatus != UpdaterStatus.NeedToUpdate)
            {
                return CommonParameterType.CommonParamaeterTypeUnknown.ToString();
            }
            else
            {
                return CommonParameterType.CommonParameterTypeNew.ToString();
            }
        }

        private void UpdateButtonState()
        {
            var game = GameUpdater.Game;
            // The main game button depends on the updater status, the update flag and whether the
            // game process is running. Game must not be null here.
            MainGameButtonStatus = GetMainGameButtonStatus(GameUpdater.UpdaterStatus, GameUpdater.IsNeedToUpdateGame(), game.IsRunning);
        }

        private void RefreshMainButton()
        {
            // With no updater there is nothing to show. Neither status is touched and nothing is
            // logged.
            if (ReferenceEquals(GameUpdater, null)) return;

            // Logged before the buttons change. The closing log reads the same values again, so
            // the two lines bracket one refresh.
            LogManager.Instance.Info(string.Format("updater status: {0}, {1}", GameUpdater.UpdaterStatus, GameUpdater.UpdaterSubStatus));
            // MainGameButtonStatus is cleared before the switch. Only the Idle, UpToDate, Updating
            // and GeneratingCache cases recompute it through UpdateButtonState. NeedToUpdate,
            // Paused and Failed leave it at NONE, and so does any status with no case.
            MainGameButtonStatus = MainGameButtonStatus.NONE;

            switch (GameUpdater.UpdaterStatus)
            {
                case UpdaterStatus.Idle:
                    {
                        UpdateButtonState();
                        break;
                    }
                case UpdaterStatus.NeedToUpdate:
                    {
                        switch (GameUpdater.UpdaterSubStatus)
                        {
                            case UpdaterSubStatus.NeedToInstall:
                                MainButtonStatus = MainButtonStatus.GAME_INSTALL;
                                break;
                            case UpdaterSubStatus.NeedToDownloadHotfix:
                            case UpdaterSubStatus.NeedToDownloadSome:
                            case UpdaterSubStatus.NeedToDownloadMajority:
                            case UpdaterSubStatus.Downloading:
                            case UpdaterSubStatus.Downloaded:
                            case UpdaterSubStatus.Updating:
                            case UpdaterSubStatus.UpdateFinishedNeedReVerify:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE;
                                break;
                            case UpdaterSubStatus.DownloadPaused:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE_PAUSE;
                                break;
                            case UpdaterSubStatus.GeneratingCache:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE_CACHE;
                                break;
                            // VerifyFailed has no case in this switch, so under NeedToUpdate it
                            // lands here and gives GAME_UNINSTALL. Under UpToDate the same
                            // substatus gives GAME_UPDATE.
                            default:
                                MainButtonStatus = MainButtonStatus.GAME_UNINSTALL;
                                break;
                        }
                        break;
                    }
                case UpdaterStatus.UpToDate:
                    {
                        switch (GameUpdater.UpdaterSubStatus)
                        {
                            case UpdaterSubStatus.NeedToInstall:
                                MainButtonStatus = MainButtonStatus.GAME_INSTALL;
                                break;
                            case UpdaterSubStatus.NeedToDownloadHotfix:
                            case UpdaterSubStatus.NeedToDownloadSome:
                            case UpdaterSubStatus.NeedToDownloadMajority:
                            case UpdaterSubStatus.Downloading:
                            case UpdaterSubStatus.Downloaded:
                            case UpdaterSubStatus.Updating:
                            case UpdaterSubStatus.UpdateFinishedNeedReVerify:
                            case UpdaterSubStatus.VerifyFailed:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE;
                                break;
                            case UpdaterSubStatus.DownloadPaused:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE_PAUSE;
                                // The cancelled end message is set only when a paused download is
                                // seen under UpToDate and the game is installed. A paused first
                                // install leaves GameUpdateEndMessage unchanged.
                                if (GameUpdater.IsGameInstalled())
                                {
                                    GameUpdateEndMessage = CommonParameterType.CommonParameterTypeCancelled.ToString();
                                }
                                break;
                            case UpdaterSubStatus.GeneratingCache:
                                MainButtonStatus = MainButtonStatus.GAME_GENERATING_CACHE;
                                break;
                            // Any substatus not listed above, VerifyFailed excluded, counts as
                            // ready to play under UpToDate and shows GAME_START.
                            default:
                                MainButtonStatus = MainButtonStatus.GAME_START;
                                break;
                        }
                        UpdateButtonState();
                        break;
                    }
                case UpdaterStatus.Updating:
                    {
                        switch (GameUpdater.UpdaterSubStatus)
                        {
                            case UpdaterSubStatus.NeedToInstall:
                                MainButtonStatus = MainButtonStatus.GAME_INSTALL;
                                break;
                            case UpdaterSubStatus.Downloading:
                            case UpdaterSubStatus.Downloaded:
                            case UpdaterSubStatus.Updating:
                            case UpdaterSubStatus.UpdateFinishedNeedReVerify:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE_PROCESSING;
                                break;
                            case UpdaterSubStatus.DownloadPaused:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE_PAUSE;
                                break;
                            case UpdaterSubStatus.GeneratingCache:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE_GENERATE_CACHE_PROCESSING;
                                break;
                            // While the updater is Updating, unlisted substatuses such as
                            // NeedToDownloadHotfix still show as processing rather than offering a
                            // new action.
                            default:
                                MainButtonStatus = MainButtonStatus.GAME_UPDATE_PROCESSING;
                                break;
                        }
                        UpdateButtonState();
                        break;
                    }
                case UpdaterStatus.GeneratingCache:
                    {
                        MainButtonStatus = MainButtonStatus.GAME_UPDATE_GENERATE_CACHE;
                        UpdateButtonState();
                        break;
                    }
                case UpdaterStatus.Paused:
                    {
                        MainButtonStatus = MainButtonStatus.GAME_UPDATE_PAUSE;
                        break;
                    }
                case UpdaterStatus.Failed:
                    {
                        MainButtonStatus = MainButtonStatus.GAME_UPDATE_RETRY;
                        GameUpdateEndMessage = CommonParameterType.GameUpdateEndError.ToString();
                        break;
                    }
            }

            LogManager.Instance.Info(string.Format("status: {0}, {1}", GameUpdater.UpdaterStatus, GameUpdater.UpdaterSubStatus));
        }
    }
}
