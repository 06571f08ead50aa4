using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using Fenberia.Infrastructure;
using GalaSoft.MvvmLight.Command;
using ElneRex.Models;
using ElneRex.Services;
using System;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace ElneRex.ViewModels
{
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        /// <summary>
        /// 登入NP
        /// </summary>
        /// <param name="userName">使用者名稱</param>
        /// <param name="password">密碼</param>
        /// <returns>是否登入成功</returns>
        public async Task<bool> ValidatePasswordAsync(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentException("無法登入![帳號欄為空]");

            if(string.IsNullOrEmpty(password))
                throw new ArgumentException("無法登入![密碼欄為空]");

            var preCheckAccountPasswordResult = await Locator.LoginAsync(userName, password);

            // Only a succeeded validation result reaches the login event; any other code goes to
            // the failure handling, which may register the account.
            if (preCheckAccountPasswordResult.Status == ValidateResultStatus.Succeed)
            {
                // The login event needs the reply code to succeed as well, but true is returned
                // for any succeeded validation.
                if (preCheckAccountPasswordResult.LoginResult?.Error == null)
                {
                    //發送登入完成事件
                    var networkLoginRetAction = new Action(() =>
                    {
                        Messenger.Default.Send(preCheckAccountPasswordResult);
                    });

                    // Publish runs on a thread-pool thread and is awaited, so this method returns
                    // only after it completes.
                    await Task.Run(networkLoginRetAction);
                }

                return true;
            }
            else
            {
                return await HandleValidateResultAsync(preCheckAccountPasswordResult);
            }
        }

        /// <summary>
        /// 處理驗證失敗的結果
        /// </summary>
        /// <param name="validation">驗證結果</param>
        /// <returns>是否登入成功</returns>
        private async Task<bool> HandleValidateResultAsync(ValidateResult validation)
        {
            // Registration is tried only for an unregistered account that comes with an email; the
            // null-conditionals cover a passed validation (no error) and a missing Detail.
            if (validation.ErrorResult?.ErrorCode == NPErrorCode.AccountNotFound
                && !string.IsNullOrEmpty(validation.ErrorResult.Detail?.Email))
            {
                return await CheckSessionAsync(validation.ErrorResult.Detail.Email);
            }

            // Every other failure goes to the shared handling and reports false.
            await HandleLoginValidationAsync(validation);
            return false;
        }

        /// <summary>
        /// 帳號註冊
        /// </summary>
        /// <param name="email">使用者名稱</param>
        /// <returns>是否註冊並登入成功</returns>
        public async Task<bool> CheckSessionAsync(string email)
        {
            if (string.IsNullOrEmpty(email))
                throw new ArgumentException("無法註冊![帳號欄為空]");

            SignUpResult signUpResult;
            using (var signUpService = new SignUpService(email))
            {
                signUpResult = await signUpService.SignUpAsync();
            }

            if (signUpResult.IsSuccess)
            {
                // Signs in with the new account's token. If that again reports an unregistered
                // account with an email, sign-up runs again.
                return await ValidatePasswordAsync(signUpResult.Token, "<default-password>");
            }
            else
            {
                // The result code's name is the text shown to the user.
                ShowMessageAsync(signUpResult.Error.ToString(), ValidateMessageType.SignInError);

                return false;
            }
        }
    }
}
