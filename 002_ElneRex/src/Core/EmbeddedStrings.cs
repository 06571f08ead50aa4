namespace Core
{
    /// <summary>
    /// Stands for the program's hidden strings. It holds no table and no decoder, so every read
    /// gives the empty string.
    /// </summary>
    internal static class EmbeddedStrings
    {
        internal static string ReadString(int offset)
        {
            return string.Empty;
        }

        internal static string Lookup(int offset)
        {
            return string.Empty;
        }
    }
}
