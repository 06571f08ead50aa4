using Core;
using JetBrains.Annotations;
using System;
using System.Threading.Tasks;
namespace ElneRex.ViewModels.SecondaryAuthentication
{
    /// <summary>
    /// Represents the FIDO security keys verification service status view model.
    /// </summary>
    public class FidoStatusViewModel : SecondaryAuthServiceStatusViewModelBase
    {
        private readonly IFidoService _fidoService;
        private static string PageViewNameFidoRegistration = "/2fa/enable-fido";
        private static string PageViewNameFidoUnregistration = "/2fa/disable-fido";

        /// <summary>
        /// Initializes a new instance of the <see cref="FidoStatusViewModel"/> class.
        /// </summary>
        /// <param name="mainWindowViewModel">
        /// The main window view model that top the views.
        /// </param>
        /// <param name="fidoService">
        /// The FIDO security keys service.
        /// </param>
        public FidoStatusViewModel([NotNull] MainWindowViewModel mainWindowViewModel, [NotNull] IFidoService fidoService) : base(mainWindowViewModel)
        {
            // The NotNull annotation is only a hint for analysis tools and is not enforced at
            // runtime, so a null service is rejected here rather than failing later in
            // OnLoadedAsync.
            if (fidoService == null)
            {
                throw new ArgumentNullException(nameof(fidoService));
            }
            _fidoService = fidoService;
        }

        /// <inheritdoc />
        protected override async Task OnLoadedAsync()
        {
            Title = LocalizationManager.Strings.FidoTitle;
            // IsEnabled must be assigned before the next two lines because both read it. Title is
            // set before the await so it can show while the service check is still running.
            IsEnabled = await _fidoService.AreDependenciesEnabledAsync();
            IsInUse = await _fidoService.IsRegisteredAsync();
            Description = IsEnabled ? (string)LocalizationManager.Strings.FidoRegistrationDescription : (string)LocalizationManager.Strings.FidoUnregistrationDescription;
            // When IsEnabled is true, this picks the registration page name; when it is false, it
            // picks the unregistration page name.
            PageViewName = IsEnabled ? PageViewNameFidoRegistration : PageViewNameFidoUnregistration;
        }
    }
}
