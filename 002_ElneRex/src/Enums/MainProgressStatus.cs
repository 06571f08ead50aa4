/*
 * Five progress states: None, which is zero and the default, then install, update, recover and
 * file-check progress.
 */
namespace ElneRex.Enums
{
	public enum MainProgressStatus
	{
		None,
		InstallProgress,
		UpdateProgress,
		RecoverProgress,
		FileCheckProgress
	}
}
