// Stand-in for the platform's FIDO service: answers for the account of the stand-in platform's current session.
using System.Threading.Tasks;
using NP.Sdk;

namespace Core
{
    public interface IFidoService
    {
        Task<bool> AreDependenciesEnabledAsync();

        Task<bool> IsRegisteredAsync();
    }

    public class FidoService : IFidoService
    {
        private static PlatformSession Current
        {
            get
            {
                var s = StandInPlatform.CurrentSession;
                return s == null || s.Ended ? null : s;
            }
        }

        /// <summary>True while there is a session the security-key service can work for.</summary>
        public Task<bool> AreDependenciesEnabledAsync()
        {
            return Task.FromResult(Current != null);
        }

        /// <summary>Whether the account has a security key registered.</summary>
        public Task<bool> IsRegisteredAsync()
        {
            return Task.FromResult(Current?.Account.FidoRegistered == true);
        }
    }
}
