/*
 * Outcome of a third-party sign-in; Success is zero, so it is the default value.
 */
namespace ElneRex.Enums
{
	public enum ThirdPartySignInResultKind
	{
		Success,
		Failure,
		Cancel
	}
}
