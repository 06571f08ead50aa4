// Stand-in for the platform SDK's sign-in messages: tokens the sign-in page sends through the messenger.
namespace NP.Sdk.SignIn.Interface.Messages
{
    public static class NPMessenger
    {
        /// <summary>Asks the sign-in view to put the focus on the password check.</summary>
        public const string ValidateSetFocusMessage = "NPMessenger.ValidateSetFocus";
    }
}
