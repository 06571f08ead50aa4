/*
 * Holds one process-wide authenticator in a static field, null until assigned.
 */
namespace Core
{
    internal sealed class AuthenticatorHolder
    {
        internal static ElneRex.Services.IAuthenticator Authenticator;
    }
}
