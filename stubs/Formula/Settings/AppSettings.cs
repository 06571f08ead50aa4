// Stand-in for the platform client library: its settings (the app id and redirect address of third-party sign-in).
namespace Formula.Settings
{
    public class ThirdPartySignInSettings
    {
        public string AppId { get; set; }

        public string RedirectUrl { get; set; }
    }

    public class AppSettings
    {
        public static AppSettings Instance { get; } = new AppSettings();

        public ThirdPartySignInSettings ThirdPartySignIn { get; } = new ThirdPartySignInSettings();
    }
}
