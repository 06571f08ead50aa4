/*
 * Starts work on the selected game after a chain of gates: a role check, a confirmation about
 * existing work, the presence of an updater, and a running-game check. For new installs an
 * agreement dialog must be accepted first, and then the install option dialog must be confirmed.
 * Any failed gate or declined dialog returns early, so no work item is queued. On success, a work
 * item carrying the game's updater and a status array is added to the work manager.
 */
using System;
using Core;
using Fenberia.Data;
using Fenberia.Data.Models.Games;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// メインウィンドウビューモデル
    /// </summary>
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        public async void ExecuteWhenLaunchingGame()
        {
            LoggerDebugCaller.Call(LoggerInstanceReader.Invoke(), EmbeddedStrings.ReadString(44592));

            // ゲーム情報を得る
            Game game = SelectedGameReader.Call(MainWindowSelectedGroupReader.Invoke(this));
            if (!await CheckRolesCaller.Invoke(game))
            {
                return;
            }

            // A true result here means stop, unlike the role check, where false aborts.
            if (await ShowAvailableGameConfirmCaller.Call(GameWorkManagerReader.Invoke()))
            {
                return;
            }

            // The updater is read again below and attached to the work item, so a game without one
            // cannot proceed.
            if (GameUpdaterReader.Call(game) == null)
            {
                return;
            }

            if (await GameRunningChecker.Invoke(game))
            {
                return;
            }

            ServiceRegion region = ServiceRegionReader.Call(LauncherServiceLocatorReader.Invoke());
            string first = TwoLetterLanguageNameReader.Call(LocaleSettingReader.Invoke());
            // The install folder comes from the locator's selected group, not from the game read
            // above.
            string second = GameInstallFolderReader.Call(SelectedGameReader.Call(SelectedGameGroupReader.Call(LauncherServiceLocatorReader.Invoke())));
            if (BoolPassThrough.Invoke(NewInstallChecker.Invoke(region, first, second)))
            {
                LoggerDebugCaller.Call(LoggerInstanceReader.Invoke(), EmbeddedStrings.ReadString(44677));
                bool? accepted = await OpenDialogOnMainCaller.Invoke(GetTypeFromHandleCaller.Invoke(InstallAgreementDialogFactory.Create()), null, ViewHolder.CurrentView);
                // Both false and null, such as a dialog closed without a result, abort the launch.
                if (accepted != true)
                {
                    return;
                }
            }

            LoggerDebugCaller.Call(LoggerInstanceReader.Invoke(), EmbeddedStrings.ReadString(44762));
            bool? confirmed = await OpenDialogOnMainCaller.Invoke(GetTypeFromHandleCaller.Invoke(InstallOptionDialogFactory.Create()), null, ViewHolder.CurrentView);
            if (confirmed != true)
            {
                return;
            }

            GameWork work = GameWorkFactory.Invoke();
            GameWorkUpdaterWriter.Call(work, GameUpdaterReader.Call(game));
            UpdaterStatus[] statuses = UpdaterStatusArrayFactory.CreateArray(ResourceReader.ReadInt32(13056));
            // Only these two slots are assigned; the others keep the enum's default value.
            statuses[ResourceReader.ReadInt32(13060)] = (UpdaterStatus)ResourceReader.ReadInt32(13064);
            statuses[ResourceReader.ReadInt32(13068)] = (UpdaterStatus)ResourceReader.ReadInt32(13072);
            GameWorkStatusesWriter.Call(work, statuses);
            AddGameWorkCaller.Call(GameWorkManagerReader.Invoke(), work, ResourceReader.ReadInt32(13076) != 0, ResourceReader.ReadInt32(13080) != 0);
            LoggerDebugCaller.Call(LoggerInstanceReader.Invoke(), EmbeddedStrings.ReadString(44841));
        }
    }
}
