/*
 * Sequential layout keeps the four int edges in Left, Top, Right, Bottom order for native calls.
 */
using System.Runtime.InteropServices;

namespace ElneRex.Helpers
{
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;
	}
}
