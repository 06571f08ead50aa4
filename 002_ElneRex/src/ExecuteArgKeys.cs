/*
 * Holds the text keys used to name launch arguments such as game id, auth token, provider code,
 * languages, regions, update and logging switches. Each key is a public static string field rather
 * than a constant, so any code can reassign one at run time and every later reader sees the new
 * value.
 */
namespace ElneRex
{
	public class ExecuteArgKeys
	{
		/// <summary>
		/// Key casing is not uniform: most are lower case, some like ChannelGroupIndex are mixed
		/// case, so a case-sensitive lookup must match each exactly.
		/// </summary>
		public static string GameId = "gameid";
		public static string LauncherId = "lid";
		public static string SessKey = "pcbangkey";
		public static string ChannelGroupIndex = "ChannelGroupIndex";
		public static string AuthProviderCode = "ActiveAuthProviderCode";
		public static string LUpdateAddress = "lupdater";
		public static string MacAddr = "macaddress";
		public static string AdminMode = "admin";
		public static string SelfUpdate = "selfupdate";
		public static string SkipSelfUpdateOnStartup = "skipselfupdatecheck";
		public static string EnableLog = "enablelog";
		public static string LogServerAddress = "logserveraddress";
		public static string ReportCrashInfo = "reportcrashinfo";
		public static string Invoker = "invoker";
		public static string ExitAfterUpdate = "ExitAfterUpdate";
		/// <summary>
		/// These three keys share the cp prefix and differ only in suffix, so a lookup by prefix
		/// would match all three.
		/// </summary>
		public static string AuthnToken = "cpToken";
		public static string Provider = "cpCode";
		public static string ExAuthnToken = "cpExToken";
		public static string SteamAppId = "platformAppId";
		public static string TextLanguage = "TextLanguage";
		public static string VoiceLanguage = "VoiceLanguage";
		public static string GameRegion = "GameRegion";
		public static string ServiceRegion = "ServiceRegion";
		public static string ServiceNetwork = "ServiceNetwork";
		public static string GlobalVersion = "GlobalVersion";
		public static string EnableDump = "EnableDump";
		public static string Verbose = "Verbose";
		public static string Css = "css";
		public static string AllowProxy = "useproxy";
		public static string AllowMultiLauncher = "multilauncher";
	}
}
