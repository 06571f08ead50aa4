/*
 * Runs the FIDO step of secondary authentication by showing a localized notice, then opening a
 * FidoWindow as a dialog on the main window. The window's view model carries the context's session
 * id. The step succeeds only when that dialog reports true, and any exception shows a retry error
 * box and yields false.
 */
namespace ElneRex.Services
{
    #region Using Directives

    using System;
    using System.Threading.Tasks;
    using System.Windows;

    using Core;

    using JetBrains.Annotations;
    using Fenberia.Data.Enums;

    using GalaSoft.MvvmLight.Messaging;

    using CommonServiceLocator;

    using ElneRex.Common;
    using ElneRex.Helpers;
    using ElneRex.Dialogs.SecondaryAuthentication;
    using ElneRex.ViewModels;

    #endregion

    public class FidoAuthenticator : AuthenticatorBase<IFidoService>
    {
        public FidoAuthenticator([NotNull] IFidoService fidoService) : base(fidoService)
        {
        }

        public override SecondaryAuthType AuthType => SecondaryAuthType.Fido;

        /// <summary>
        /// Reports that this step offers no move on to another authentication type.
        /// </summary>
        public override bool CanNext => false;

        public override async Task<bool> AuthenticateAsync(SecondaryAuthContext context)
        {
            try
            {
                MessageBoxWindow.ShowDialog((string)LocalizationManager.Strings.GUEST_USER_CORRECTT);
                // The lookup key is a new GUID on every call, so it never repeats a key used
                // before.
                var fidoControl = ServiceLocator.Current.GetInstance<FidoWindow>(Guid.NewGuid().ToString());

                if (fidoControl == null)
                {
                    return false;
                }

                fidoControl.DataContext = new FidoViewModel { SessionId = context.SessionId };

                var result = await PopupHelper.OpenDialogOnMainAsync(typeof(FidoWindow), null, fidoControl);

                // The dialog result is nullable, so a dialog closed without a result (null) counts
                // as failure just like false.
                return result == true;
            }
            catch (Exception e)
            {
                MessageBoxWindow.ShowDialog((string)LocalizationManager.Strings.System_Error, (string)LocalizationManager.Strings.Retry);
                return false;
            }
        }
    }
}
