/*
 * Four browser-style navigation commands; Navigation is zero, so it is the default.
 */
namespace ElneRex.Models
{
	public enum NavigationCommands
	{
		Navigation,
		Back,
		Forward,
		Refresh
	}
}
