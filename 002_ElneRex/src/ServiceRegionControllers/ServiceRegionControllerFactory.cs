using CommonServiceLocator;
using ElneRex.ViewModels;

namespace ElneRex.ServiceRegionControllers
{
    /// <summary>
    /// Builds the region controller the bootstrapper registers, over the launcher's service provider.
    /// </summary>
    public static class ServiceRegionControllerFactory
    {
        public static IServiceRegionController CreateNCSController(Properties.Settings settings)
        {
            return new NCSController(ServiceLocator.Current.GetInstance<ILauncherServiceProvider>());
        }

        public static IServiceRegionController CreateBRILELINController(Properties.Settings settings)
        {
            return new BRILELINController(ServiceLocator.Current.GetInstance<ILauncherServiceProvider>());
        }
    }
}
