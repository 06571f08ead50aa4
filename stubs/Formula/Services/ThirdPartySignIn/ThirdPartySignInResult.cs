// Stand-in for the platform client library: how a third-party sign-in ended and the message the platform sent back.
namespace Formula.Services.ThirdPartySignIn
{
    public enum ThirdPartySignInStatus
    {
        Success,
        Failed,
        Canceled
    }

    public class ThirdPartySignInResult
    {
        public ThirdPartySignInStatus Status { get; set; }

        public bool IsSuccess => Status == ThirdPartySignInStatus.Success;

        public int ResultCode { get; set; }

        public string ResultValue { get; set; }

        /// <summary>The platform's result message (JSON) as it came back from the sign-in page.</summary>
        public string OriginalMessageData { get; set; }
    }
}
