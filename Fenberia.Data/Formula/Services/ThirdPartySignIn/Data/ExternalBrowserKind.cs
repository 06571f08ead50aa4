namespace Formula.Services.ThirdPartySignIn.Data
{
    /// <summary>The external browser a third-party sign-in page opens in.</summary>
    public enum ExternalBrowserKind
    {
        IE,
        Firefox,
        GoogleChrome
    }
}
