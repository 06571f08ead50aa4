namespace Fenberia.Res
{
    /// <summary>
    /// Texts the code hides behind hashed names (not the launcher's resource names, so not
    /// Localization.Resx): this holds no table and no decoder, every read gives the empty string.
    /// </summary>
    public static class Strings
    {
        public static string cbf87068a0eeb026e07a0bf9fc8229463 => string.Empty;

        public static string c76ad89a77f6123ba383a48e58aefc596 => string.Empty;

        public static string cbce1a31f31bcda6cbfeeb9325d8c57b7 => string.Empty;

        public static string cacc437cb2c1d6ebcab8103aac1444181 => string.Empty;
    }
}
