// Stand-in for the platform client library: the external browser a third-party sign-in page opens in.
namespace Formula.Services.ThirdPartySignIn.Data
{
    public enum ExternalBrowserKind
    {
        IE,
        Firefox,
        GoogleChrome
    }
}
