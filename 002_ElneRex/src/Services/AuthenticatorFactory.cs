/*
 * Looks up the authenticator registered for a secondary authentication type and returns the same
 * stored instance on every call rather than building a new one; registrations come from the
 * constructor's collection or from AddOrUpdate, which replaces any earlier entry for that type.
 */
namespace ElneRex.Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	using JetBrains.Annotations;
	using Fenberia.Data.Enums;
	
	public class AuthenticatorFactory : IAuthenticatorFactory
	{
		private readonly IDictionary<SecondaryAuthType, IAuthenticator> _authenticatorByType;

		public AuthenticatorFactory()
		{
			_authenticatorByType = new Dictionary<SecondaryAuthType, IAuthenticator>();
		}

		public AuthenticatorFactory(IEnumerable<IAuthenticator> authenticators)
		{
			// Keys each authenticator by its own AuthType; two entries with the same type make
			// ToDictionary throw an ArgumentException.
			_authenticatorByType = authenticators.ToDictionary(a => a.AuthType);
		}

		public void AddOrUpdate(SecondaryAuthType authType, [NotNull] IAuthenticator authenticator)
		{
			if (authenticator == null) throw new ArgumentNullException(nameof(authenticator));
			
			_authenticatorByType[authType] = authenticator;
		}

		public IAuthenticator CreateAuthenticator(SecondaryAuthType authType)
		{
			if (_authenticatorByType.ContainsKey(authType))
			{
				return _authenticatorByType[authType];
			}

			throw new ArgumentOutOfRangeException($"Authenticator for authType '{authType}' was not registered.");
		}
	}
}
