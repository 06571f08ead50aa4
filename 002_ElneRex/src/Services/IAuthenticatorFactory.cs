/*
 * Creates an IAuthenticator for the SecondaryAuthType value that is requested.
 */
using Fenberia.Data.Enums;

namespace ElneRex.Services
{
	public interface IAuthenticatorFactory
	{
		IAuthenticator CreateAuthenticator(SecondaryAuthType authType);
	}
}
