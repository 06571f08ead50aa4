/*
 * Gives the full path of _Matryoshka.dll beside the running executable, from
 * AppInfo.Current.ExeFolder.
 */
using CysaNo;

namespace ElneRex.Helpers
{
    public static class MatryoshkaHelper
    {
        public static string MatryoshkaFileName;

        public static string GetMatryoshkaFilePath()
        {
            return System.IO.Path.Combine(AppInfo.Current.ExeFolder, "_Matryoshka.dll");
        }
    }
}
