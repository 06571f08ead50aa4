// Stand-in for the platform client library: the third-party account a sign-in goes through.
namespace Formula.Services.ThirdPartySignIn.Data
{
    public enum ThirdPartyKind
    {
        None,
        Facebook,
        Twitter,
        Google
    }
}
