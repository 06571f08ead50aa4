/*
 * Keeps one cookie-deletion callback in a static field so it stays reachable; null until assigned.
 */
namespace Core
{
    internal sealed class CookieCallbackHolder
    {
        internal static CefSharp.IDeleteCookiesCallback Callback;
    }
}
