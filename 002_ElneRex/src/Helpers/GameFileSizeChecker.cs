using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ElneRex.Helpers
{
    /// <summary>
    /// Asks the file servers for the sizes of a game's download files, before they are downloaded.
    /// </summary>
    public class GameFileSizeChecker
    {
        private static readonly HttpClient Client = new HttpClient();

        public static GameFileSizeChecker Instance { get; } = new GameFileSizeChecker();

        /// <summary>The size each address announces (Content-Length of a HEAD request); a failed request throws.</summary>
        public async Task<Dictionary<string, long>> GetFileSizesAsync(IEnumerable<string> urls, CancellationToken cancellationToken)
        {
            var sizes = new Dictionary<string, long>();
            foreach (string url in urls.Distinct())
            {
                using (var request = new HttpRequestMessage(HttpMethod.Head, url))
                using (HttpResponseMessage response = await Client.SendAsync(request, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    sizes[url] = response.Content.Headers.ContentLength ?? 0;
                }
            }
            return sizes;
        }
    }
}
