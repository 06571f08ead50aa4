using GalaSoft.MvvmLight.Ioc;
using ElneRex.Services;

namespace ElneRex
{
    public partial class Bootstrapper
    {
        /// <summary>
        /// Registers one authenticator per second factor, the factory that hands them out by type
        /// and the controller that runs them; the auth services they use must be registered first.
        /// </summary>
        private void RegisterAuthenticators(ISimpleIoc container)
        {
            container.Register<DeviceAuthenticator>();
            container.Register<FidoAuthenticator>();
            container.Register<GoogleOtpAuthenticator>();
            container.Register<IAuthenticatorFactory>(() => new AuthenticatorFactory(new IAuthenticator[]
            {
                container.GetInstance<DeviceAuthenticator>(),
                container.GetInstance<FidoAuthenticator>(),
                container.GetInstance<GoogleOtpAuthenticator>()
            }));
            container.Register<SecondaryAuthController>();
        }
    }
}
