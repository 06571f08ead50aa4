using CommonServiceLocator;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// Base class to provide Helper Service functions.
    /// </summary>
    public class AppViewModelBase : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Base Service functions.
        /// </summary>
        public AppViewModelBase() : base()
        {
        }

        /// <summary>
        /// Returns a service from the service locator.
        /// </summary>
        protected TService GetService<TService>()
        {
            // The cast throws InvalidCastException when the locator returns null for a value-type
            // TService, and fails if no locator provider has been set.
            return (TService)ServiceLocator.Current.GetService(typeof(TService));
        }
    }
}
