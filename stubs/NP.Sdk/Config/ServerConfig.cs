// Stand-in for the platform SDK's server configuration: the game rating ages.
namespace NP.Sdk.Config
{
    public static class ServerConfig
    {
        public static class GameRating
        {
            public const int AGE_5_UP = 5;
            public const int AGE_15_UP = 15;
            public const int AGE_18_UP = 18;
            /// <summary>Age from which an account counts as adult.</summary>
            public const int STANDARDAGE_18_UP = 18;
        }
    }
}
