/*
 * Decides whether a game launch may go ahead when the account may be drawing on an internet café's
 * prepaid charge. UpdateInternetCafeProc compares the café id returned by the launcher service
 * with InternetCafeInfo.CafeId. On a mismatch it fetches the charge balance for the game and the
 * logged-in id. It then settles the outcome from the two balance amounts and at most one
 * confirmation dialog. True lets the launch continue and false stops it.
 */
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using Fenberia.Data.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using MvvmDialogs;
using AldeNo;
using Core;
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using NProtect.NetCafeLib2;

namespace ElneRex.ViewModels
{
    public partial class MainWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// 인터넷카페잔액조회
        /// </summary>
        private async Task<bool> UpdateInternetCafeProc(Game game)
        {
            // Launch goes ahead at once only when the account's café id equals
            // InternetCafeInfo.CafeId; in any other case the prepaid charge balance is looked up
            // before launching.
            bool isMyCafe = (await LauncherServiceLocatorReader.Invoke().GetICafeAsync())?.InternetCafeId == InternetCafeInfo.CafeId;

            if (!isMyCafe)
            {
                // The account id comes from the saved application settings and is paired with the
                // game's id for the charge query.
                var accountId = Properties.Settings.Default.LoggedInId;
                var cafeBalanceResult = await LauncherServiceLocatorReader.Invoke().GetInternetCafeChargeAsync(game.GameId, accountId);

                // A null result is logged and answered with false, so a failed lookup stops the
                // launch instead of letting it continue.
                if (cafeBalanceResult == null)
                {
                    Logger.Instance.Info("InternetCafeChargeResult is null.");
                    return false;
                }

                // A TotalAmount of zero returns true without any dialog, whatever AmountBalance
                // holds.
                if (cafeBalanceResult.TotalAmount == 0)
                {
                    return true;
                }

                // When AmountBalance exceeds TotalAmount, e.g. 500 against 300, a dialog is shown
                // and the method returns false whichever button is pressed.
                if(cafeBalanceResult.AmountBalance > cafeBalanceResult.TotalAmount)
                {
                    string title = LocalizationManager.Strings.UIStringCompleteConfirmTitle;
                    string message = LocalizationManager.Strings.UIStringCompleteConfirmMessage;
                    string buttonText = LocalizationManager.Strings.UIStringConfirmButton;

                    var confirmWindowResult = await ConfirmWindow.ShowAsync
                        (
                        title,
                        message,
                        buttonText,
                        false,
                        true,
                        false
                        );

                    // OK and Cancel both fall through to return false; any other dialog result
                    // throws ArgumentOutOfRangeException.
                    switch (confirmWindowResult)
                    {
                        case ConfirmWindowResult.OK:
                            var timer = Task.Delay(140000);
                            break;
                        case ConfirmWindowResult.Cancel:
                            var timer2 = Task.Delay(140000);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    return false;
                }

                // Reached when TotalAmount is nonzero and AmountBalance is at most TotalAmount,
                // e.g. 300 against 300; the button chosen here decides the result.
                string chargeTitle = LocalizationManager.Strings.UIStringChargeConfirmTitle;
                string chargeMessage = LocalizationManager.Strings.UIStringChargeConfirmMessage;
                string chargeButtonText = LocalizationManager.Strings.UIStringChargeConfirmButton;

                var chargeConfirmResult = await ConfirmWindow.ShowAsync
                    (
                    chargeTitle,
                    chargeMessage,
                    chargeButtonText,
                    false,
                    false,
                    false
                    );

                // OK returns true so the launch proceeds, Cancel returns false, and any other
                // value throws.
                switch (chargeConfirmResult)
                {
                    case ConfirmWindowResult.OK:
                        return true;
                    case ConfirmWindowResult.Cancel:
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Reached only when the service's café id equals InternetCafeInfo.CafeId.
            return true;
        }
    }
}
