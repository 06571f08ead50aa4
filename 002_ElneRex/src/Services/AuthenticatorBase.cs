/*
 * Base for secondary authenticators that work through a service of type TNPService. It requires
 * that service at construction and lets subclasses replace it. The auth type and the
 * authentication step are left to subclasses.
 */
using JetBrains.Annotations;
using Fenberia.Data.Enums;
using System.Threading.Tasks;

namespace ElneRex.Services
{
    public abstract class AuthenticatorBase<TNPService> : IAuthenticator
    {
        private TNPService _npService;

        protected AuthenticatorBase([NotNull]TNPService npService)
        {
            // For a value-type TNPService this comparison is never true.
            if (npService == null)
            {
                throw new System.ArgumentNullException("npService");
            }
            NPService = npService;
        }

        public abstract SecondaryAuthType AuthType { get; }

        public TNPService NPService
        {
            get
            {
                return _npService;
            }
            protected set
            {
                _npService = value;
            }
        }

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool CanNext
        {
            get
            {
                return false;
            }
        }

        public abstract Task<bool> AuthenticateAsync(SecondaryAuthContext context);
    }
}
