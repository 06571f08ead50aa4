/*
 * Pre-launch checks that each return true to proceed, or show an alert and return false. One
 * passes if any game from the launcher service can run. The other passes if settings hold a last
 * selected game id.
 */
using CommonServiceLocator;
using ElneRex.Settings;
using Fenberia.Data;
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ElneRex.Helpers
{
    public partial class GameWorkManager : ObservableObject, IGameWorkManager
    {
        public async Task<bool> ShowAvailableGameRegardlessLastWorkConfirmAsync()
        {
            // Flattens the games of every group. An empty result, or one where no game can run,
            // falls through to the alert.
            if ((await ServiceLocator.Current.GetInstance<ElneRex.ViewModels.ILauncherServiceProvider>().GetGameGroupAsync(false)).SelectMany(g => g.Games).Any(g => g.CanRun))
                return true;

            await PopupHelper.OpenAlertWindowAsync("게임을 실행할 수 없습니다. 시스템 점검 중이거나 서비스가 중지된 상태입니다.", "", "", "");

            return false;
        }

        public async Task<bool> ShowNoLastSelectedGameIdConfirmAsync()
        {
            // Only null blocks the launch.
            if (AppSettings.LastSelectedGameId != null)
                return true;

            var result = await PopupHelper.OpenAlertWindowAsync("게임을 선택해 주세요", "확인", "", "");

            return false;
        }
    }
}
