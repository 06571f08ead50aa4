// Stand-in for the game-info service's token check: a token is valid for the launcher code and version it was
// issued for.
using System;
using System.Text;

namespace GameInfoService
{
    public static class TokenValidator
    {
        public static string Issue(string appId, int tokenType, string launcherCode, string launcherVersion)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join("\n", appId, tokenType, launcherCode, launcherVersion)));
        }

        public static bool Validate(string token, int tokenType, string launcherCode, string launcherVersion)
        {
            try
            {
                var parts = Encoding.UTF8.GetString(Convert.FromBase64String(token ?? string.Empty)).Split('\n');
                return parts.Length == 4 && parts[1] == tokenType.ToString()
                       && parts[2] == (launcherCode ?? string.Empty) && parts[3] == (launcherVersion ?? string.Empty);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
