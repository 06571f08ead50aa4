using System;
using System.Net.Http;
using System.Threading.Tasks;
using Fenberia.Data;

namespace ElneRex
{
    /// <summary>
    /// The launcher's own service calls: the launcher data in use, and a game's teen play-time
    /// schedule, asked from the launcher's teen-time address.
    /// </summary>
    public partial class LauncherService
    {
        private static readonly HttpClient Http = new HttpClient();

        public static LauncherService Instance { get; } = new LauncherService();

        public Launcher GetLauncherInfomation()
        {
            return Launcher.Instance;
        }

        /// <summary>
        /// GET {TeenTimeUri}?gameAppId=… answers the game's schedule text; null when the launcher
        /// has no teen-time address or the request fails.
        /// </summary>
        public async Task<string> GetTeenTimeBlockDay(string gameAppId)
        {
            string teenTimeUri = GetLauncherInfomation()?.TeenTimeUri;
            if (string.IsNullOrEmpty(teenTimeUri))
            {
                return null;
            }

            try
            {
                return await Http.GetStringAsync(teenTimeUri + "?gameAppId=" + Uri.EscapeDataString(gameAppId));
            }
            catch (HttpRequestException ex)
            {
                LogService.Instance.Error(ex);
                return null;
            }
        }
    }
}
