// Stand-in for the platform's FIDO service: whether the current session's account has a security key.
using System.Threading.Tasks;
using NP.Sdk;

namespace Core
{
    public interface IFidoService
    {
        Task<bool> AreDependenciesEnabledAsync();
    }

    public class FidoService : IFidoService
    {
        public Task<bool> AreDependenciesEnabledAsync()
        {
            var s = StandInPlatform.CurrentSession;
            return Task.FromResult(s != null && !s.Ended && s.Account.FidoRegistered);
        }
    }
}
