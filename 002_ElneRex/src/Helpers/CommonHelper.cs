/*
 * Holds stateless helpers for a WPF client that reshape keys, download URL lists, login names and
 * presence ids, read settings paths and memory limits, and find, activate, close or measure open
 * windows. Windows are found by comparing each open window's runtime type name with the MainWindow
 * field or a given name, so renaming a window class changes which window these methods reach.
 * Window size leaves through the MVVM Light default messenger, state first and rectangle second.
 * The only shared state is the two public window-name fields.
 */
using Fenberia.Controls.Helpers;
using Fenberia.Data;
using GalaSoft.MvvmLight.Messaging;
using NP.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace ElneRex.Helpers
{
	public static class CommonHelper
	{
		/// <summary>
		/// Returns the key without spaces if it has no 'g', 'h' or '@' (case-sensitive). Otherwise
		/// those characters are removed, the text is split on 'k', and each piece gets its first
		/// four characters uppercased before rejoining. Example: "ab@cd12k34ef56" becomes
		/// "abcd12k34ef56", which splits to "abcd12" and "34ef56" and joins as "ABCD1234EF56".
		/// </summary>
		public static string ModerateKey(string key)
		{
			if (string.IsNullOrWhiteSpace(key))
			{
				return string.Empty;
			}
			key = key.Replace(" ", "");
			string str = key.Replace("g", "").Replace("h", "").Replace("@", "");
			if (key.Equals(str))
			{
				return key;
			}
			string text = str;
			string[] array = text.Split(new char[]
			{
				'k'
			});
			// With no 'k' present, every '0' becomes the separator instead. Example: "xabcd0ef"
			// splits to "xabcd" and "ef", giving "XABCdef". Pieces shorter than four characters
			// are appended unchanged.
			if (array.Length == 1)
			{
				text = str.Replace("0", "k");
				array = text.Split(new char[]
				{
					'k'
				});
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string text2 in array)
			{
				string text3 = text2.Trim();
				if (text3.Length >= 4)
				{
					text3 = text3.Substring(0, 4).ToUpper() + text3.Substring(4);
				}
				stringBuilder.Append(text3);
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Splits the '|'-separated list and keeps entries in order. Null input gives null, and an
		/// empty string gives a list with one empty entry.
		/// </summary>
		public static List<string> ParseDownloadUrl(string argument)
		{
			if (argument == null)
			{
				return null;
			}
			return (from d in argument.Split(new char[]
			{
				'|'
			}).Select(delegate(string d)
			{
				// Item2 is the entry with the percent-encoded scheme removed. It is used only for
				// the host test, and Item1 is what gets returned.
				Tuple<string, string> result = new Tuple<string, string>(d, d.Replace("http%3A%2F%2F", ""));
				return result;
			}).Where(delegate(Tuple<string, string> d)
			{
				bool flag2 = d.Item2.StartsWith("kh.onstove.com") || d.Item2.StartsWith("download.onstove.com");
				bool result;
				if (flag2)
				{
					result = (d.Item1.IndexOf("http://", StringComparison.Ordinal) == 0);
				}
				else
				{
					result = true;
				}
				return result;
			})
			select d.Item1).ToList<string>();
		}

		/// <summary>
		/// Subscribers receive two messages in this order. The rectangle is sent typed as object,
		/// so it reaches recipients registered for object and not for Rect.
		/// </summary>
		public static void SaveMainWindowSize(WindowState mainWindowState)
		{
			Messenger.Default.Send<WindowState>(mainWindowState);
			Messenger.Default.Send<object>(CommonHelper.GetMainWindowRect());
		}

		public static Rect GetMainWindowRect()
		{
			// Yields Rect.Empty through GetWindowRect when no open window's type name matches
			// MainWindow.
			Window window = Application.Current.Windows.OfType<Window>().FirstOrDefault((Window d) => d.GetType().Name.Equals(CommonHelper.MainWindow));
			return CommonHelper.GetWindowRect(window);
		}

		private static Rect GetWindowRect(Window view)
		{
			if (view == null)
			{
				return Rect.Empty;
			}
			Win32Helper.RECT rect = default(Win32Helper.RECT);
			// Reads the client area of the native window. Its handle is zero until the window has
			// been shown.
			Win32Helper.GetClientRect(new WindowInteropHelper(view).Handle, ref rect);
			Point point = new Point((double)rect.left, (double)rect.top);
			// Size comes from the edge differences. Example: left 0, right 1280, top 0, bottom 720
			// gives 1280 by 720.
			Size size = new Size((double)(rect.right - rect.left), (double)(rect.bottom - rect.top));
			return new Rect(point, size);
		}

		/// <summary>
		/// Masks only the part before the first '@', and the other parts are rejoined unchanged. It
		/// works on the reversed text, so positions count from the end. Null or blank input is
		/// returned as given.
		/// </summary>
		public static string MaskId(string loginName)
		{
			if (string.IsNullOrWhiteSpace(loginName))
			{
				return loginName;
			}
			string text = loginName.Trim();
			string[] array = text.Split(new char[]
			{
				'@'
			});
			char[] array2 = array[0].Reverse<char>().ToArray<char>();
			int num = array2.Length;
			switch (num)
			{
			// An empty local part, as in "@host", returns the trimmed text unmasked.
			case 0:
				return text;
			case 1:
				array2[0] = '*';
				break;
			// Masks all but the first character. Example: "abcd" reverses to "dcba", becomes
			// "***a", and reads "a***".
			case 2:
			case 3:
			case 4:
				for (int i = 0; i < array2.Length - 1; i++)
				{
					array2[i] = '*';
				}
				break;
			default:
				// Keeps the last three characters and then masks every other one leftward.
				// Example: "abcdefg" reverses to "gfedcba", indices 3 and 5 are masked, and the
				// result is "a*c*efg".
				for (int j = 3; j < num; j += 2)
				{
					array2[j] = '*';
				}
				break;
			}
			array[0] = new string(array2.Reverse<char>().ToArray<char>());
			return string.Join("@", array);
		}

		/// <summary>
		/// A null userId returns gameId as is, even when it is null. Otherwise allowMultiClient
		/// must be non-null, and only the exact text "True" enables the per-user form. Example:
		/// "G1" with "42" gives "G1_42". Any other value falls back to gameId, or "" when gameId is
		/// null.
		/// </summary>
		public static string GetPresenceId(string allowMultiClient, string gameId, string userId = null)
		{
			if (userId == null)
			{
				return gameId;
			}
			string result;
			if (!allowMultiClient.Equals("True"))
			{
				if ((result = gameId) == null)
				{
					return "";
				}
			}
			else
			{
				result = string.Format("{0}_{1}", gameId, userId);
			}
			return result;
		}

		public static string KeyToResourceText(string key)
		{
			// The trimmed key is used both for lookup and as the fallback text when no resource is
			// found.
			key = key.CleanUpKey();
			return LocalizationManager.GetString(key) ?? key;
		}

		public static bool Support64bitGame()
		{
			bool flag = Environment.Is64BitOperatingSystem;
			// Without a memory reading the answer rests on OS bitness alone. A 32-bit OS returns
			// false in every case.
			MemoryStatusEx memoryStatusEx = MemoryStatusEx.GetMemoryStatus();
			if (memoryStatusEx == null)
			{
				return flag;
			}
			// Total physical memory in GiB; only 64-bit systems with at least 4 GiB count as
			// supported.
			double num = (double)(memoryStatusEx.ullTotalPhys / 1024.0 / 1024.0 / 1024.0);
			if (!flag)
			{
				return flag;
			}
			return num >= 4.0;
		}

		/// <summary>
		/// A blank setting is logged and then returned unchanged, so callers must handle a null or
		/// empty path themselves.
		/// </summary>
		public static string GetAppSettingsDownloadPath()
		{
			if (!string.IsNullOrWhiteSpace(Settings.AppSettings.DownloadPath))
			{
				return Settings.AppSettings.DownloadPath;
			}
			AldeNo.Logger.Instance.Error(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "Path is empty Environment.SpecialFolder : ");
			return Settings.AppSettings.DownloadPath;
		}

		public static string GetAppSettingsInstallPath()
		{
			if (!string.IsNullOrWhiteSpace(Settings.AppSettings.InstallPath))
			{
				return Settings.AppSettings.InstallPath;
			}
			// The folder chosen by OS bitness only feeds the log message. The returned value is
			// still the blank setting.
			AldeNo.Logger.Instance.Error(Environment.GetFolderPath(Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.ProgramFilesX86 : Environment.SpecialFolder.ProgramFiles) + "Path is empty Environment.SpecialFolder : ");
			return Settings.AppSettings.InstallPath;
		}

		public static void ActivateMainWindow()
		{
			// Every open window is activated, but only the main window has its state forced to
			// Normal, which restores it from minimized or maximized.
			foreach (Window window in Application.Current.Windows.OfType<Window>())
			{
				window.Activate();
				if (window.GetType().Name.Equals(CommonHelper.MainWindow))
				{
					window.WindowState = WindowState.Normal;
				}
			}
		}

		/// <summary>
		/// Matches the window's class name, not its Name or Title. It closes the first match only,
		/// and does nothing when none is open.
		/// </summary>
		public static void CloseWindow(string windowName)
		{
			Window window = Application.Current.Windows.OfType<Window>().FirstOrDefault((Window d) => d.GetType().Name.Equals(windowName));
			if (window == null)
			{
				return;
			}
			window.Close();
		}

		/// <summary>
		/// Item1 holds the focused ToggleButton's bounds in window coordinates, or an all-zero Rect
		/// when not applicable. Item2 holds the window's position and actual size, and Items 3 and
		/// 4 hold desired and render sizes at the origin. Null view gives null.
		/// </summary>
		public static Tuple<Rect, Rect, Rect, Rect> GetRects(Window view)
		{
			if (view == null)
			{
				return null;
			}
			Rect mainRect = new Rect(new Point(view.Left, view.Top), new Size(view.ActualWidth, view.ActualHeight));
			if (view.Content != null)
			{
				return new Tuple<Rect, Rect, Rect, Rect>(default(Rect), mainRect, new Rect(new Size(view.DesiredSize.Width, view.DesiredSize.Height)), new Rect(new Size(view.RenderSize.Width, view.RenderSize.Height)));
			}
			// Reached only when the window has no content. Focus here is the window's logical
			// focus scope, not keyboard focus.
			FrameworkElement frameworkElement = FocusManager.GetFocusedElement(view) as FrameworkElement;
			if (frameworkElement == null || !(frameworkElement is ToggleButton))
			{
				return new Tuple<Rect, Rect, Rect, Rect>(default(Rect), mainRect, new Rect(new Size(view.DesiredSize.Width, view.DesiredSize.Height)), new Rect(new Size(view.RenderSize.Width, view.RenderSize.Height)));
			}
			return new Tuple<Rect, Rect, Rect, Rect>(frameworkElement.TransformToAncestor(view).TransformBounds(VisualTreeHelper.GetDescendantBounds(frameworkElement)), mainRect, new Rect(new Size(view.DesiredSize.Width, view.DesiredSize.Height)), new Rect(new Size(view.RenderSize.Width, view.RenderSize.Height)));
		}

		public static bool TryGetRectFromFocusedElement(Window view, out FrameworkElement frameworkElement, out Rect rect)
		{
			if (view == null)
			{
				frameworkElement = null;
				rect = Rect.Empty;
				return false;
			}
			// Uses global keyboard focus, which may belong to a different window;
			// such an element is not inside view and yields false.
			frameworkElement = (Keyboard.FocusedElement as FrameworkElement);
			if (frameworkElement == null || !view.IsAncestorOf(frameworkElement))
			{
				rect = Rect.Empty;
				return false;
			}
			// Descendant bounds are in the element's own space, and the transform maps them into
			// the window's space.
			rect = frameworkElement.TransformToAncestor(view).TransformBounds(VisualTreeHelper.GetDescendantBounds(frameworkElement));
			return true;
		}

		/// <summary>
		/// A resource key as the texts are named: without surrounding blanks.
		/// </summary>
		public static string CleanUpKey(this string key)
		{
			return key?.Trim();
		}

		public static bool IsPositiveDoubleValue(double value)
		{
			// Zero and negative zero pass, while NaN and both infinities fail.
			return !double.IsInfinity(value) && !double.IsNaN(value) && value >= 0.0;
		}

		/// <summary>
		/// Compared with window runtime type names by GetMainWindowRect and ActivateMainWindow.
		/// Because the field is public and mutable, changing it redirects both.
		/// </summary>
		public static string MainWindow = "MainWindow";

		public static string SignInWindow = "ZVIAuthWindow";
	}
}
