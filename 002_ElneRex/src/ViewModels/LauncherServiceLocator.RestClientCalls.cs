/*
 * Wraps launcher back-end calls as async methods: each call goes through either a fetched REST
 * client or a created service, and returns its result. The mission-log call is sent only after an
 * access token for the current game is obtained, and a missing agreement result is reported
 * through the friendly state.
 */
using Core;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElneRex.ViewModels
{
    public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
    {
        public async Task<bool> AddStampMissionLog(string firstText, string secondText)
        {
            // A null token ends the call with false before the service is reached.
            TokenResult authTokenData = await GetTokenAsync(ContextGame.AppId);

            if (authTokenData == null)
            {
                return false;
            }

            string gameCode = ContextGame.GetCode();
            // The service call is synchronous, so it runs on a thread-pool thread and the caller
            // is not blocked.
            bool isValid = await Task.Run(() => GetOrCreateService().AddStampMissionLog(firstText, secondText));

            return isValid;
        }

        async Task<string> ILauncherServiceProvider.tokenConvert(string sid)
        {
            string targetSid = await GetRestClient().tokenConvert(sid);
            return targetSid;
        }

        private async Task<GamePlayAgreementResult> GetApprovedGamePlayAgreement(string gameCode)
        {
            var restClient = GetRestClient();
            var gamePlayAgreementResult = await restClient.GamePlayAgreement(gameCode);
            // On null, the client's last friendly state is published before null is returned.
            if (gamePlayAgreementResult == null)
            {
                SetFriendlyState(restClient.GetLastFriendlyState());
            }
            return gamePlayAgreementResult;
        }
        
        private async Task<IList<Game>> GetMyGameList()
        {
            IList<GameGroup> gameGroups = await GetGameGroupAsync(false, NullGameFilterHolder.Filter);
            // Flattens every group's games and keeps only the installed ones, in group order.
            IList<Game> games = gameGroups
                .SelectMany(gg => gg.Games)
                .Select(g => new { game = g, installed = g.IsInstalled })
                .Where(p => p.installed)
                .Select(p => p.game)
                .ToList();
            return games;
        }
    }
}
