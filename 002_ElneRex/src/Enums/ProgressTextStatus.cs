/*
 * Four progress-text states; Pause is zero, so an unset field reads as Pause.
 */
namespace ElneRex.Enums
{
	public enum ProgressTextStatus
	{
		Pause,
		Preparing,
		Installing,
		Downloding
	}
}
