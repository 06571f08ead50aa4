/*
 * Decides whether the current user may launch a game's test build by comparing the user's roles,
 * fetched from two platform endpoints, with the roles the test requires. When access is denied it
 * shows a dialog and may send the user to a fanbox page. CheckRolesAsync branches on test type and
 * status and calls HasRole, which calls GetUserIntegratedRolesAsync. A failed role lookup shows a
 * network-fault popup and returns null, which every caller here treats as no access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Enums;
using GalaSoft.MvvmLight.Messaging;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;

namespace ElneRex.Helpers
{
    public static class RoleHelper
    {
        /// <summary>
        /// ロールをみて作動可能か判定
        /// </summary>
        /// <param name="game"></param>
        /// <returns></returns>
        public static async Task<bool> CheckRolesAsync(Game game)
        {
            // Internal tests are refused while preparing and otherwise need one of Test, BetaTest
            // or BeginningTest. An internal test that passes falls through to the next check,
            // where its type is not BetaTest, so it returns true.
            if (game.Test.Type == TestType.InternalTest)
            {
                if (game.Test.Status == TestStatus.Preparing)
                {
                    string m = LocalizationManager.Strings.Msg_Play_BackTest;
                    _ = await ConfirmWindow.ShowAsync(m, "", "", "");
                    return false;
                }

                var ncroles = new List<MyRoles>();
                ncroles.Add(MyRoles.Test);
                ncroles.Add(MyRoles.BetaTest);
                ncroles.Add(MyRoles.BeginningTest);
                if (!await HasRole(game, ncroles))
                {
                    await ShowRoleMessage(game);
                    return false;
                }
            }

            // Every test type other than BetaTest is allowed at this point without any role check.
            if (game.Test.Type != TestType.BetaTest)
                return true;

            if (game.Test.Status == TestStatus.Preparing)
            {
                string tcm = LocalizationManager.Strings.Msg_Play_BackTest;
                _ = await ConfirmWindow.ShowAsync(tcm, "", "", "");
                return false;
            }

            // Beta access accepts the same three roles as internal tests, plus Manke and Staff.
            var betaroles = new List<MyRoles>();
            betaroles.Add(MyRoles.Test);
            betaroles.Add(MyRoles.BetaTest);
            betaroles.Add(MyRoles.BeginningTest);
            betaroles.Add(MyRoles.Manke);
            betaroles.Add(MyRoles.Staff);
            if (await HasRole(game, betaroles))
                return true;

            await ShowRoleMessage(game);
            return false;
        }
        public static async Task<IEnumerable<MyRoles>> GetUserIntegratedRolesAsync(string appId)
        {
            // Both requests are created before anything is awaited, so they run concurrently, and
            // WhenAll yields their results in this array order.
            var getuserrolestask = new[]
            {
                PlatformApinp.GetUserRoleAsync(CommonData.GetSupportToken(),appId, ""),
                PlatformApi.GetUserRoleAsync(CommonData.GetSupportToken(),appId, ""),
            };

            var result = await Task.WhenAll(getuserrolestask).ConfigureAwait(true);

            // If either response is null, the whole lookup counts as failed. Telemetry is sent,
            // the popup is shown and null is returned, so roles from only one source are never
            // used.
            if (result == null || result.Any(r => r == null))
            {
                var param3 = new ErrorResult(CommonData.GetSupportToken());
                TelemetryHelper.TrackClickEvent(TelemetryMessages.Com_NetFault, param3);

                await PopupHelper.ShowMessageAsync(LocalizationManager.Strings.Msg_Com_NetFault);
                return null;
            }

            //取得したすべてユーザーロールを返す
            return result.SelectMany(r => r.Roles);
        }
        /// <summary>
        /// 必要なロールリストで起動可能か判定
        /// </summary>
        /// <param name="game"></param>
        /// <param name="necessaryRoles">コンテンツが必要なロールのリスト</param>
        /// <returns></returns>
        public static async Task<bool> HasRole(Game game, IEnumerable<MyRoles> necessaryRoles)
        {

            // Null input returns false before any network request is made.
            if (null == game || null == necessaryRoles)
                return false;

            //ユーザ―ロールの取得
            var IntegratedRoles = await GetUserIntegratedRolesAsync(game.AppId);

            //取得失敗
            if (null == IntegratedRoles) 
                return false;

            //いずれか一致するか
            if (IntegratedRoles.Intersect(necessaryRoles).Any())
                return true;// 作動可能.

            // 必要なテストロールが指定されていて、テストロールがある場合のみアカウントロールの有効判定をさせる

            if (null != game.Test?.Roles && game.Test.Roles.Count > 0)
            {
                // Fallback reached only when no required role matched. It compares the numeric
                // values of the user's roles with the integer ids in game.Test.Roles; for example,
                // a user role with enum value 5 matches a test role id of 5.
                return IntegratedRoles.Select(r => (int)r).Intersect(game.Test.Roles).Any();
            }
            //テストロール不在時、動作不可
            return false;
        }
        /// <summary>
        /// NCLauncher関連のロールを見て操作可能か判定
        /// </summary>
        /// <param name="necessaryRoles"></param>
        /// <returns></returns>
        public static async Task<bool> HasRoleInNCLauncher(IEnumerable<MyRoles> necessaryRoles)
        {
            // Looks up roles for the launcher's own application id instead of a game's id.
            var userIntegratedRoles = await GetUserIntegratedRolesAsync(CommonData.GetApplicationId());
            if(userIntegratedRoles is null) 
                return false;
            return userIntegratedRoles.Intersect(necessaryRoles).Any();
        }

        /// <summary>
        /// プレビューに出演　回答用の掲示板に飛ばす
        /// </summary>
        /// <returns></returns>
        public static async Task ShowRoleMessage(GameInfo game)
        {
            // Without a fanbox id, only a survey request message is shown.
            if (string.IsNullOrEmpty(game.Test.FanboxId))
            {
                string m = LocalizationManager.Strings.Msg_Play_SurveyRequest;
                _ = await ConfirmWindow.ShowAsync(m, "", "", "");

                return;
            }
            string message = LocalizationManager.Strings.Msg_Play_MoveFanbox;
            var confirmResult = await ConfirmWindow.ShowAsync(message, "", "", "");
            // External fanboxes are opened through FanboxHelper, and the method returns without
            // awaiting that task.
            if (game.Test.IsExternalFanbox)
            {
                var moveFanTask = FanboxHelper.MoveToFanboxAsync(game.Test.FanboxId);
                return;
            }


            // Otherwise a CommonData message with the command "SwitchToFanbox" is broadcast on the
            // default MVVM Light messenger, so any registered recipient can switch to the fanbox
            // view.
            var mmessanger = Messenger.Default;
            var targetData = new CommonData();
            targetData.Command = "SwitchToFanbox";
            targetData.Parameter = FanboxHelper.GetFanboxParameter(game.Test.FanboxId);
            mmessanger.Send<CommonData>(targetData);
        }
    }

}
