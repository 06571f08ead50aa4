// Stand-in for the platform's broadcast API client: a broadcast starts only for a provider and access token it was
// given (AddAccessToken), gets a fresh video id, answers pings while live and stops once; every refusal is kept as
// the latest result.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FormulaNetworkPlatform.SDK
{
    public class ApiResult
    {
        public ApiResult(int code, string message)
        {
            Code = code;
            Message = message;
        }

        /// <summary>0 for success.</summary>
        public int Code { get; }

        public string Message { get; }

        public override string ToString() => $"{Code}: {Message}";
    }

    public class StartStreamingResult : ApiResult
    {
        public StartStreamingResult(string videoId) : base(0, "started") { VideoId = videoId; }

        public string VideoId { get; }

        public override string ToString() => "Started " + VideoId;
    }

    public class StopStreamingResult : ApiResult
    {
        public StopStreamingResult(string videoId) : base(0, "stopped") { VideoId = videoId; }

        public string VideoId { get; }
    }

    public class BRADELIOPingResult : ApiResult
    {
        public BRADELIOPingResult(string videoId) : base(0, "live") { VideoId = videoId; }

        public string VideoId { get; }
    }

    public class ApiClient
    {
        public const int InvalidToken = 401;
        public const int VideoNotLive = 404;

        private readonly HashSet<string> _Tokens = new HashSet<string>();
        private readonly Dictionary<string, string> _LiveVideos = new Dictionary<string, string>();
        private ApiResult _Latest;

        /// <summary>Lets the access token start broadcasts with the provider.</summary>
        public void AddAccessToken(string serviceProvider, string accessToken)
        {
            lock (_Tokens) _Tokens.Add(serviceProvider + "\n" + accessToken);
        }

        public ApiResult GetLatestResult()
        {
            return _Latest;
        }

        public Task<StartStreamingResult> StartStreamingAsync(string serviceProvider, string privacy, string accessToken, string description, string channelId, string id)
        {
            lock (_Tokens)
            {
                if (!_Tokens.Contains(serviceProvider + "\n" + accessToken))
                    return Refuse<StartStreamingResult>(InvalidToken, "Access token not valid for " + serviceProvider);
                var videoId = Guid.NewGuid().ToString("N");
                _LiveVideos[videoId] = accessToken;
                return Answer(new StartStreamingResult(videoId));
            }
        }

        public Task<BRADELIOPingResult> PingAsync(string accessToken, string videoId)
        {
            lock (_Tokens)
            {
                if (videoId == null || !_LiveVideos.TryGetValue(videoId, out var owner) || owner != accessToken)
                    return Refuse<BRADELIOPingResult>(VideoNotLive, "Video not live: " + videoId);
                return Answer(new BRADELIOPingResult(videoId));
            }
        }

        public Task<StopStreamingResult> StopStreamingAsync(string serviceProvider, string accessToken, string videoId)
        {
            lock (_Tokens)
            {
                if (videoId == null || !_LiveVideos.TryGetValue(videoId, out var owner) || owner != accessToken)
                    return Refuse<StopStreamingResult>(VideoNotLive, "Video not live: " + videoId);
                _LiveVideos.Remove(videoId);
                return Answer(new StopStreamingResult(videoId));
            }
        }

        private Task<T> Answer<T>(T result) where T : ApiResult
        {
            _Latest = result;
            return Task.FromResult(result);
        }

        private Task<T> Refuse<T>(int code, string message) where T : class
        {
            _Latest = new ApiResult(code, message);
            return Task.FromResult<T>(null);
        }
    }
}
