namespace Fenberia.Data
{
    /// <summary>The kind of message the sign-in window shows for a validation.</summary>
    public enum ValidateMessageType
    {
        None,
        SignInError,
        ERR_E2002
    }
}
