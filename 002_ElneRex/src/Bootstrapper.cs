/*
 * Fills the shared SimpleIoc container with every service, view model, window and dialog the
 * launcher resolves later, and points the common service locator at it. ConfigureDependency runs
 * the whole setup: it registers the secondary-authentication types first and the analytics and API
 * services second, then view models, windows, the dialog service and the launcher settings. It
 * picks the region controller last. Registration order matters because a type flagged for
 * immediate creation is built at once, and it can only resolve dependencies that are already
 * registered. An unsupported region throws, which stops the setup before anything after it is
 * registered.
 */
using System;
using System.Linq;

using CommonServiceLocator;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;

using Fenberia.Controls;

using MvvmDialogs;
using ElneRex.Views;
using ElneRex.Dialogs;
using ElneRex.DialogLocators;
using ElneRex.Services;
using ElneRex.ViewModels;
using ElneRex.ViewModels.SecondaryAuthentication;
using ElneRex.Controls;
using ElneRex.Dialogs.SecondaryAuthentication;

using Fenberia.Infrastructure;

using Fenberia.Data;
using ElneRex.ServiceRegionControllers;

namespace ElneRex
{
    public partial class Bootstrapper
    {
        /// <summary>
        /// Bootstrapper
        /// </summary>
        public Bootstrapper()
        {
        }

        /// <summary>
        /// ConfigureDependency
        /// </summary>
        public void ConfigureDependency()
        {
            // Instantiate IoC container
            var container = SimpleIoc.Default;

            // Maps ISimpleIoc back to the same default container, so resolved classes can take the
            // container itself as a dependency.
            container.Register<ISimpleIoc>(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<IMessenger>(() => Messenger.Default);

            // Register the web browser
            SimpleIoc.Default.Register<ILauncherWebBrowser, LauncherWebBrowser>(Core.ResourceReader.ReadInt32(852) != 0);

            // Runs first and throws NotSupportedException for a region it does not support, which
            // aborts every registration below it.
            RegisterSecondaryAuthenticators(container);
            RegisterAppInsights(container);

            // Instantiate service locator provider
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Register singleton instances of viewmodels
            SimpleIoc.Default.Register<MainWindowViewModel>();
            // Without a factory, SimpleIoc builds this through its constructor on first resolve
            // and caches the result, so every caller shares one instance.
            SimpleIoc.Default.Register<SignInWindowViewModel>();

            // The sign-in state and calls the windows and holders ask for
            SimpleIoc.Default.Register<ILauncherServiceProvider, LauncherServiceLocator>();
            // Hands out the existing static LauncherService instance instead of letting the
            // container construct a new one.
            SimpleIoc.Default.Register<ILauncherService>(() => LauncherService.Instance);
            // Registered as its own concrete type, so the container builds it from its
            // constructor.
            SimpleIoc.Default.Register<BRADELIOClient>();

            // Register instances of views
            SimpleIoc.Default.Register<MainWindow>(() => {
                // MainWindowViewModel is registered above, so this factory can resolve it even
                // when the window is created at registration time.
                var window = new MainWindow();
                // Binds the window to the cached view-model singleton, so the window and any other
                // consumer of MainWindowViewModel see the same state.
                window.DataContext = SimpleIoc.Default.GetInstance<MainWindowViewModel>();
                return window;
            },
                Core.ResourceReader.ReadInt32(856) != 0);

            // In each window registration, the boolean passed in is SimpleIoc's create-immediately
            // flag, taken from whether the resource value read there is nonzero.
            SimpleIoc.Default.Register<SignInWindow>(Core.ResourceReader.ReadInt32(860) != 0);
            SimpleIoc.Default.Register<InstallGameAgreementWindow>(Core.ResourceReader.ReadInt32(864) != 0);
            SimpleIoc.Default.Register<GameInstallOptionWindow>(Core.ResourceReader.ReadInt32(868) != 0);
            SimpleIoc.Default.Register<AlertWindow>(Core.ResourceReader.ReadInt32(872) != 0);
            SimpleIoc.Default.Register<ConfirmWindow>(Core.ResourceReader.ReadInt32(876) != 0);
            SimpleIoc.Default.Register<ExtensionConfirmWindow>(Core.ResourceReader.ReadInt32(880) != 0);
            SimpleIoc.Default.Register<InstalledGameDetectionWindow>(Core.ResourceReader.ReadInt32(884) != 0);
            SimpleIoc.Default.Register<PopupNonTopmost>(Core.ResourceReader.ReadInt32(888) != 0);
            SimpleIoc.Default.Register<SelectAccountWindow>(Core.ResourceReader.ReadInt32(892) != 0);
            SimpleIoc.Default.Register<AdditionalAgreementWindow>(Core.ResourceReader.ReadInt32(896) != 0);
            SimpleIoc.Default.Register<SelectGameWindow>(Core.ResourceReader.ReadInt32(900) != 0);
            SimpleIoc.Default.Register<ConnectedAccountWindow>(Core.ResourceReader.ReadInt32(904) != 0);
            SimpleIoc.Default.Register<NotConnectMessageWindow>(Core.ResourceReader.ReadInt32(908) != 0);
            SimpleIoc.Default.Register<SettingWindow>(Core.ResourceReader.ReadInt32(912) != 0);
            SimpleIoc.Default.Register<ThirdPartyAuthWaitingWindow>(Core.ResourceReader.ReadInt32(916) != 0);
            SimpleIoc.Default.Register<ErrorWindow>(Core.ResourceReader.ReadInt32(920) != 0);
            SimpleIoc.Default.Register<FidoWindow>(Core.ResourceReader.ReadInt32(924) != 0);
            SimpleIoc.Default.Register<UnhandledExceptionWindow>(Core.ResourceReader.ReadInt32(928) != 0);

            // Register singleton instances of services
            SimpleIoc.Default.Register<IDialogService>(
                () => new DialogService(new DialogFactory(), new DialogNamingConventionTypeLocator(), null)
            );
            // The dialogs' view models and the views the locator hands out for them
            DialogNamingConventionTypeLocator.Registry.Register(typeof(ThirdPartyAuthWaitingWindowViewModel), typeof(ThirdPartyAuthWaitingWindow));
            // One entry maps one view model to one view; a view model without an entry here gets
            // no view from this registry.
            DialogNamingConventionTypeLocator.Registry.Register(typeof(NotConnectMessageWindowViewModel), typeof(NotConnectMessageWindow));
            DialogNamingConventionTypeLocator.Registry.Register(typeof(SelectLoginIdDialogViewModel), typeof(SelectLoginIdDialog));
            DialogNamingConventionTypeLocator.Registry.Register(typeof(WebBrowserViewModel), typeof(WebBrowserView));
            DialogNamingConventionTypeLocator.Registry.Register(typeof(DeviceAuthSignupViewModel), typeof(DeviceAuthSignupView));
            DialogNamingConventionTypeLocator.Registry.Register(typeof(DeviceAuthGuideViewModel), typeof(DeviceAuthGuideView));
            DialogNamingConventionTypeLocator.Registry.Register(typeof(DeviceAuthSignupResultViewModel), typeof(DeviceAuthSignupResultView));

            // Register the launcher instance
            SimpleIoc.Default.Register(() => Properties.Settings.Default.Launcher);
            // The game-info service issues its tokens (the MPlayer agent's too) for this launcher.
            Launcher.Instance = GameInfoService.GameInfoManager.Instance.Launcher = Properties.Settings.Default.Launcher;

            // The BRILELIN regions get the BRILELIN controller and every other region gets the NCS
            // controller; the container builds it over the registered ILauncherServiceProvider when
            // it is first resolved.
            if (string.Equals(ServiceRegions.BRILELIN.Id, Properties.Settings.Default.Region, StringComparison.OrdinalIgnoreCase))
            {
                // The comparison ignores case, so a stored region differing from the BRILELIN id
                // only in letter case still selects this controller.
                SimpleIoc.Default.Register<IServiceRegionController, BRILELINController>();
            }
            else
            {
                // A null or unrecognised region setting also lands here, because the comparison
                // returns false for it.
                SimpleIoc.Default.Register<IServiceRegionController, NCSController>();
            }
        }

        private void RegisterAppInsights(ISimpleIoc container)
        {
            // IAppInsights is registered before the ApiGate factory, because that factory resolves
            // it and may run at once if its create-immediately flag is set.
            container.Register<IAppInsights, AppInsights>(Core.ResourceReader.ReadInt32(932) != 0);

            // Returns the ApiGate object held in settings after giving it an error handler that
            // reports through IAppInsights, so that object is changed rather than copied.
            container.Register<Core.ApiGate>(() => {
                var apiGate = Properties.Settings.Default.ApiGate;
                apiGate.ErrorHandler = new AnalyticsErrorHandler(container.GetInstance<IAppInsights>());
                return apiGate;
            },
                Core.ResourceReader.ReadInt32(936) != 0);
            // These interface-to-class mappings have no flag, so each service is only built on
            // first resolve.
            container.Register<Core.IFidoService, Core.FidoService>();
            container.Register<Core.SecondaryAuthService, Core.DefaultSecondaryAuthService>();
            container.Register<Core.DeviceAuthService, Core.DefaultDeviceAuthService>();
            container.Register<Core.IOtpAuthService, Core.OtpAuthService>();

            // Called last, once the API gate and the authentication services it may depend on are
            // registered.
            RegisterAuthenticators(container);
        }

        private void RegisterSecondaryAuthenticators(ISimpleIoc container)
        {
            // Only a region whose ServiceRegionType is the enum's default value is supported here;
            // any other region goes to the throw.
            if (Properties.Settings.Default.Region.ToServiceRegionType() == default(ServiceRegionType))
            {
                // The concrete view models are registered so the keyed factories below can resolve
                // them through GetInstance.
                container.Register<DeviceAuthStatusViewModel>();
                container.Register<FidoStatusViewModel>();
                container.Register<OtpStatusViewModel>();

                // Each of the three registrations shares the base type, and the view-model name
                // serves as its key so they can coexist; a consumer asks by key to get a specific
                // one.
                container.Register<SecondaryAuthServiceStatusViewModelBase>(
                    () => SecondaryAuthDashboardServiceFromFactory<DeviceAuthStatusViewModel>(container, Fenberia.Data.Enums.SecondaryAuthType.DeviceAuth),
                    nameof(DeviceAuthStatusViewModel)
                );

                container.Register<SecondaryAuthServiceStatusViewModelBase>(
                    () => SecondaryAuthDashboardServiceFromFactory<FidoStatusViewModel>(container, Fenberia.Data.Enums.SecondaryAuthType.Fido),
                    nameof(FidoStatusViewModel)
                );

                container.Register<SecondaryAuthServiceStatusViewModelBase>(
                    () => SecondaryAuthDashboardServiceFromFactory<OtpStatusViewModel>(container, Fenberia.Data.Enums.SecondaryAuthType.Otp),
                    nameof(OtpStatusViewModel)
                );

                // The boolean is the create-immediately flag, read from a resource value.
                container.Register<ISecondaryAuthProvider, SecondaryAuthProvider>(
                    Core.ResourceReader.ReadInt32(976) != 0
                );
            }
            else
            {
                throw new NotSupportedException();
            }

            // Reached only in the supported branch, because the other branch throws.
            container.Register<SecondaryAuthDashboardViewModel>();
        }

        /// <summary>
        /// Builds the status view model for one authentication type, or returns null when the
        /// launcher settings offer no dashboard service of that type.
        /// </summary>
        private static SecondaryAuthServiceStatusViewModelBase SecondaryAuthDashboardServiceFromFactory<TViewModel>(ISimpleIoc container, Fenberia.Data.Enums.SecondaryAuthType authType)
                                                                                where TViewModel : SecondaryAuthServiceStatusViewModelBase
        {
            // The null-conditional makes authInfo null when the launcher has no
            // SecondaryAuthentication. Otherwise it takes the first dashboard service whose
            // AuthType matches, so duplicates after the first are ignored.
            var authInfo = Properties.Settings.Default.Launcher
                                           .SecondaryAuthentication?
                                           .CreateDashboardServices()
                                           .FirstOrDefault(d => d.AuthType == authType);

            // Returning null here means nothing resolves the view model for an authentication type
            // the launcher lacks.
            if (authInfo == null)
                return null;

            // Resolves the cached TViewModel singleton, so AuthInfo is set on the same instance
            // any other resolver receives.
            var instance = container.GetInstance<TViewModel>();
            instance.AuthInfo = authInfo;

            // The result is returned as the base type so all three keyed registrations share one
            // signature.
            return instance;
        }
    }
}
