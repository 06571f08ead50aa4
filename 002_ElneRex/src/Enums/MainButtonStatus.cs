/*
 * Main button states: start, stop and resume for install, update and recover; cancel for install,
 * file check and standby; plus None and Stable.
 */
namespace ElneRex.Enums
{
	public enum MainButtonStatus
	{
		None,
		StartInstall,
		StopInstall,
		ResumeInstall,
		CancelInstall,
		StartUpdate,
		StopUpdate,
		ResumeUpdate,
		StartRecover,
		StopRecover,
		ResumeRecover,
		CancelFileCheck,
		Stable,
		CancelStandby
	}
}
