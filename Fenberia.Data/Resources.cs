namespace Fenberia.Data
{
    /// <summary>
    /// Strings the code reads by number or by name from its hidden resources. This holds no table
    /// and no decoder: every read returns the empty string.
    /// </summary>
    public static class Resources
    {
        public static string NXLString(int id) => string.Empty;

        public static class Strings
        {
            public static string ConnectedAccountMessage => string.Empty;

            public static string ConnectedAccountLinkKR => string.Empty;

            public static string ConnectedAccountLinkTW => string.Empty;
        }
    }
}
