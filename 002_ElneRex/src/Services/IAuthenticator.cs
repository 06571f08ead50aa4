/*
 * Describes one secondary authenticator: its SecondaryAuthType, a CanNext flag, and an async
 * authenticate returning a bool.
 */
using System.Threading.Tasks;
using Fenberia.Data.Enums;

namespace ElneRex.Services
{
	public interface IAuthenticator
	{
		SecondaryAuthType AuthType { get; }

		bool CanNext { get; }

		Task<bool> AuthenticateAsync(SecondaryAuthContext context);
	}
}
