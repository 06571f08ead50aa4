namespace Core
{
    /// <summary>
    /// Stands for the program's hidden numbers. It holds no table and no decoder, so every read
    /// gives zero.
    /// </summary>
    internal static class ResourceReader
    {
        internal static int ReadInt32(int offset)
        {
            return 0;
        }

        internal static double ReadDouble(int offset)
        {
            return 0d;
        }

        internal static int GetConstant(int offset)
        {
            return 0;
        }
    }
}
