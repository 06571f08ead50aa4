using ElneRex;

namespace Core
{
    /// <summary>
    /// Proxy of App's version string (apart from AppHolders: builds once App does).
    /// </summary>
    internal sealed class AppVersionReader
    {
        internal static string Invoke()
        {
            return App.GetVersionString();
        }
    }
}
