/*
 * Runs three sign-in checks for the launcher locator, with the account service from
 * GetOrCreateService and the session from ApiGateReader. Both ValidateAsync overloads first reset
 * the stored login result and last error from their holders, then validate with the service. If
 * that passes, they fetch a game token and have an account validator check it against the session.
 * Any failed step records an error through LocatorLastErrorWriter and returns early.
 * CheckValidation only prepares the service and asks the session to check itself.
 */
#region

using System.Threading.Tasks;
using Core;

#endregion

namespace ElneRex.ViewModels {
    public partial class
        LauncherServiceLocator
            : GalaSoft.MvvmLight.ViewModelBase, ILauncherServiceProvider {
        /// <summary>
        /// Validates the stored sign-in, fetches a token and checks the account with it; any
        /// failure returns early with the error recorded through LocatorLastErrorWriter.
        /// </summary>
        public async Task<Fenberia.Data.ValidateResult> ValidateAsync() {
            LocatorLoginResultWriter.Invoke(this, LoginResultHolder.LastLoginResult);
            LocatorLastErrorWriter.Invoke(this, ErrorHolder.Error);
            var client = GetOrCreateService();
            var validateResult = await client.ValidateAsync();
            // The status enum is cast to int and compared with an integer read from resources. Any
            // other status skips the token fetch and returns this first result.
            if ((int) ValidationStatusReader.Get(validateResult)
                != ResourceReader.ReadInt32(12344)) {
                LocatorLastErrorWriter.Invoke(this, ValidationErrorReader.Get(validateResult));
                return validateResult;
            }

            // The token is requested for the app id of the locator's current game.
            var token = await client.GetTokenAsync(GameAppIdReader.Get(ContextGameReader.Invoke(this)));
            var session = ApiGateReader.Invoke(this);
            var result = await ValidateTokenLoginCaller.Get(CreateAccountValidator(),
                                                     token,
                                                     EmbeddedStrings.ReadString(10817),
                                                     session);
            // A status equal to the enum's default value counts as failure, and the error is then
            // taken from the session rather than from the result.
            if (ValidationStatusReader.Get(result)
                == default(Fenberia.Data.ValidateResultStatus)) {
                LocatorLastErrorWriter.Invoke(this, session.GetLastError());
                return result;
            }

            LocatorLoginResultWriter.Invoke(this, ValidationLoginResultReader.Get(result));
            // RebindSessionEvent runs only after the account check has passed and its login result
            // has been stored.
            RebindSessionEvent();
            // On success the first validation result is returned, not the account check result,
            // which only feeds LocatorLoginResultWriter.
            return validateResult;
        }

        /// <summary>
        /// Takes credentials and otherwise follows the same steps as the parameterless overload. It
        /// differs by releasing the session first and by reading its expected status from resource
        /// 12380 instead of 12344.
        /// </summary>
        public async Task<Fenberia.Data.ValidateResult> ValidateAsync(string
                                                                      userName,
                                                                      string
                                                                      password) {
            LocatorLoginResultWriter.Invoke(this, LoginResultHolder.LastLoginResult);
            LocatorLastErrorWriter.Invoke(this, ErrorHolder.Error);
            ReleaseSession();
            var client = GetOrCreateService();
            var validateResult = await client.ValidateAsync(userName, password);
            if ((int) ValidationStatusReader.Get(validateResult)
                != ResourceReader.ReadInt32(12380)) {
                LocatorLastErrorWriter.Invoke(this, ValidationErrorReader.Get(validateResult));
                return validateResult;
            }

            var token = await client.GetTokenAsync(GameAppIdReader.Get(ContextGameReader.Invoke(this)));
            var session = ApiGateReader.Invoke(this);
            var result = await ValidateTokenLoginCaller.Get(CreateAccountValidator(),
                                                     token,
                                                     EmbeddedStrings.ReadString(10817),
                                                     session);
            if (ValidationStatusReader.Get(result)
                == default(Fenberia.Data.ValidateResultStatus)) {
                LocatorLastErrorWriter.Invoke(this, session.GetLastError());
                return result;
            }

            LocatorLoginResultWriter.Invoke(this, ValidationLoginResultReader.Get(result));
            RebindSessionEvent();
            // As in the parameterless overload, success returns the first validation result.
            return validateResult;
        }

        public async Task<bool> CheckValidation() {
            // Only the login result is reset here, so an earlier last error stays unless this
            // check fails.
            LocatorLoginResultWriter.Invoke(this, LoginResultHolder.LastLoginResult);
            GetOrCreateService().Prepare();
            var session = ApiGateReader.Invoke(this);
            var r = await session.CheckAsync(NullTextHolder.Text);
            if (!r) {
                LocatorLastErrorWriter.Invoke(this, session.GetLastError());
                DefaultLoggerInfoCaller.Invoke(EmbeddedStrings.ReadString(44283));
            }
            // This message is logged after a failed check too, right after the failure message.
            DefaultLoggerInfoCaller.Invoke(EmbeddedStrings.ReadString(44328));
            return r;
        }
    }
}
