namespace Formula.Services.ThirdPartySignIn.Data
{
    /// <summary>The third-party account a sign-in goes through.</summary>
    public enum ThirdPartyKind
    {
        None,
        Facebook,
        Twitter,
        Google
    }
}
