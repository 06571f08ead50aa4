/*
 * Drives a backup sign-in step: the constructor takes a learn-more address and a backup address
 * from the AuthInfo, and confirming opens the backup page in a modal browser dialog. While that
 * dialog is open, a messenger registration passes the custom-scheme message's context into the
 * dialog's result. Once the dialog returns true, the passcode parameter of that context becomes
 * BackupToken before the base Ok runs. A separate command opens the learn-more page outside the
 * app.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Core;
using Fenberia.Controls.Infrastructure;
using Fenberia.Data;
using JetBrains.Annotations;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;
using ElneRex.CefHandlers;
using ElneRex.Messaging;
using Formula.Services.ThirdPartySignIn;
using GalaSoft.MvvmLight.Messaging;

namespace ElneRex.ViewModels.SecondaryAuthentication
{
    public class DeviceAuthGuideViewModel : DeviceAuthViewModelBase
    {
        private readonly IDialogService _dialogService;
        private string _backupUri;
        private string _backupToken;
        private ICommand _openLearnMoreCommand;
        private UriInfo _learnMoreUri;

        private static string ParamNameToken;

        public DeviceAuthGuideViewModel([NotNull] IDialogService dialogService, [NotNull] AuthInfo authInfo)
        {
            if (dialogService == null)
                throw new ArgumentNullException(nameof(dialogService));

            _dialogService = dialogService;

            OpenLearnMoreCommand = new AsyncRelayCommand(OnOpenLearnMore);
            Title = LocalizationManager.Strings.Empty;

            // Both setters reject a null or empty address, so construction throws
            // ArgumentException when AuthInfo lacks either one.
            LearnMoreUriInfo = authInfo.GetBackupAuthHelpUrlInfo();
            BackupUri = authInfo.GetBackupAuthUrlInfo()?.Value;
        }

        internal string BackupUri
        {
            get => _backupUri;
            private set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException(value);
                _backupUri = value;
            }
        }

        public string BackupToken
        {
            get => _backupToken;
            set => Set(() => BackupToken, ref _backupToken, value);
        }

        public ICommand OpenLearnMoreCommand
        {
            get => _openLearnMoreCommand;
            set => Set(() => OpenLearnMoreCommand, ref _openLearnMoreCommand, value);
        }

        protected UriInfo LearnMoreUriInfo
        {
            get => _learnMoreUri;
            set
            {
                if (string.IsNullOrEmpty(value?.Value))
                    throw new ArgumentException("Expected empty URL!!!");
                Set(() => LearnMoreUriInfo, ref _learnMoreUri, value);
            }
        }

        protected async Task OnOpenLearnMore()
        {
            // Returns quietly when no learn-more address is set, instead of failing the command.
            if (string.IsNullOrEmpty(LearnMoreUriInfo?.Value))
                return;

            // The address goes through the sign-in URL factory first, and the awaited result, not
            // the raw address, is launched.
            var learnMoreUrl = await ThirdPartySignInUrlFactory.GetGgsIndexUrl(LearnMoreUriInfo.Value, true);
            LauncherHelpers.LaunchUrl(learnMoreUrl);
        }

        protected override Task Ok()
        {
            var browserDialogUi = new WebBrowserViewModel(BackupUri, true);
            browserDialogUi.Title = string.Empty;
            // The page finishes on the app's custom scheme; that address closes the dialog and is
            // kept as its RequestContext.
            Messenger.Default.Register<CustomSchemeUrlMessage>(browserDialogUi, m => browserDialogUi.SetResult(m.Context));
            // ShowDialog blocks until the dialog closes and returns a nullable bool.
            var result = _dialogService.ShowDialog(this, browserDialogUi);
            // Unregistering once the dialog has closed keeps later custom-scheme messages from
            // reaching it.
            Messenger.Default.Unregister<CustomSchemeUrlMessage>(browserDialogUi);

            // Equals(true) treats both false and null as not confirmed, so Ok ends without setting
            // the token or calling the base.
            if (!result.Equals(true))
                return Task.CompletedTask;

            BackupToken = browserDialogUi.RequestContext.GetParameter("passcode");
            return base.Ok();
        }
    }
}
