/*
 * Static helpers for CefSharp browser windows, the global cookie store and the on-disk cache. The
 * window helpers take the browser host's window handle, go up to its parent through NativeMethods,
 * and act on that parent: they set its icon from img/favicon.ico under the app base directory,
 * resize it around its centre, or activate it. The cookie helpers delete either every cookie or
 * only the cookies whose domain equals a given value. ClearCache removes two subfolders of the
 * path built by GetCefCachePath.
 */
using CefSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ElneRex.Helpers
{
    public class CefHelper
    {
        public static void SetAppIcon(IBrowser browser)
        {
            if (browser == null)
            {
                return;
            }

            var hwndparent = browser.GetHost().GetWindowHandle();
            var hwnd = NativeMethods.GetParent(hwndparent);
            var iconPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "img/favicon.ico");
            var icon = System.Drawing.Icon.ExtractAssociatedIcon(iconPath);

            NativeMethods.SendMessage(hwnd, 0x80, 1, icon.Handle);
        }

        public static void SetSize(IBrowser browser, int x, int y, int width, int height, bool isAdd = false)
        {
            if (browser == null)
            {
                return;
            }

            var hwndparent = browser.GetHost().GetWindowHandle();
            var hwnd = NativeMethods.GetParent(hwndparent);

            if (!NativeMethods.GetWindowRect(hwnd, out var rect))
            {
                return;
            }

            var oldWidth = rect.Right - rect.Left;
            var oldHeight = rect.Bottom - rect.Top;

            // A width or height of zero keeps the window's current size on that axis.
            var currentWidth = width == 0 ? oldWidth : width;
            var currentHeight = height == 0 ? oldHeight : height;

            // In add mode, width and height are deltas added to the current size, so zero still
            // means no change.
            if (isAdd)
            {
                currentWidth = oldWidth + width;
                currentHeight = oldHeight + height;
            }

            if (oldWidth != currentWidth || oldHeight != currentHeight)
            {
                // Half of the size change is subtracted from the left and top so the window grows
                // or shrinks around its centre. For example, going from 800 to 1000 wide at left
                // 100 gives a shift of 100 and a new left of 0. Integer division drops the odd
                // pixel.
                var winWidth = (currentWidth - oldWidth) / 2;
                var winHeight = (currentHeight - oldHeight) / 2;

                var currentX = rect.Left - winWidth;
                var currentY = rect.Top - winHeight;

                // The top-left corner is clamped at zero, so a window near the screen edge grows
                // only right or down.
                currentX = Math.Max(0, currentX);
                currentY = Math.Max(0, currentY);

                AldeNo.Logger.Instance.Debug($"[SetWindowPos]: X={currentX}, Y={currentY}, W={currentWidth}, H={currentHeight}");
                var rs = NativeMethods.MoveWindow(hwnd, currentX, currentY, currentWidth, currentHeight, true);
            }
        }

        public static void SetActive(IBrowser browser)
        {
            if (browser == null)
            {
                return;
            }

            var hwndparent = browser.GetHost().GetWindowHandle();
            var hwnd = NativeMethods.GetParent(hwndparent);
            var attached = NativeMethods.SetActiveWindow(hwnd);
        }

        public static async Task<bool> DeleteAllCookiesAsync()
        {
            var cookieManager = Cef.GetGlobalCookieManager();
            if (cookieManager == null)
            {
                return false;
            }

            // The empty url and empty name match every cookie in the global store.
            await cookieManager.DeleteCookiesAsync("", "");
            return true;
        }

        public static Task DeleteFacebookCookiesAsync()
        {
            return DeleteCookies(".facebook.com", "https://www.facebook.com");
        }

        public static Task DeleteGoogleCookiesAsync()
        {
            return DeleteCookies(".google.com", "https://accounts.google.com");
        }

        private static async Task DeleteCookies(string domain, string url)
        {
            var cookieManager = Cef.GetGlobalCookieManager();
            if (cookieManager == null)
            {
                return;
            }

            IList<Cookie> cookies = await cookieManager.VisitAllCookiesAsync();
            foreach (var c in cookies.Where(x => x.Domain.Equals(domain, StringComparison.OrdinalIgnoreCase)).Select(y => y.Name))
            {
                cookieManager.DeleteCookies(url, c);
            }
        }

        public static async Task DeleteSocialCredentialCookiesAsync()
        {
            // The Facebook cookies are deleted before the Google cookies are read, one after the
            // other.
            await DeleteFacebookCookiesAsync();
            await DeleteGoogleCookiesAsync();
        }

        public static void ClearCache()
        {
            var cachePath = GetCefCachePath();
            try
            {
                // Each folder is deleted in its own try block, so a failure such as a missing
                // folder is logged and the other folder is still attempted. No exception reaches
                // the caller.
                Directory.Delete(Path.Combine(cachePath, "Cache"), true);
                AldeNo.Logger.Instance.Debug($"Success to delete cef cache folder.");
            }
            catch (Exception e)
            {
                AldeNo.Logger.Instance.Error(e);
            }

            try
            {
                Directory.Delete(Path.Combine(cachePath, "Code Cache"), true);
                AldeNo.Logger.Instance.Debug($"Success to delete cef cache folder.");
            }
            catch (Exception e)
            {
                AldeNo.Logger.Instance.Error(e);
            }
        }

        public static string GetCefCachePath()
        {
            var localApp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The result is under the user's local application data folder, for example
            // LocalApplicationData\quavavel\cef.
            return Path.Combine(localApp, "quavavel", "cef");
        }
    }
}
