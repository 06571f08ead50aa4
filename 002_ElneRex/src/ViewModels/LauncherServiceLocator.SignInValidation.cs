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
        /// failure returns early with the error recorded through KeenIngot.
        /// </summary>
        public async Task<Fenberia.Data.ValidateResult> ValidateAsync() {
            // Both holders are reset before any await, so a failed run never leaves the previous
            // outcome or error in place.
            InstanceHolder912.Invoke(this, LoginResultHolder055.LastLoginResult);
            KeenIngot.Invoke(this, ErrorHolder.Error);
            var client = GetOrCreateService();
            var validateResult = await client.ValidateAsync();
            // Only the status read from resource 12344 counts as success here; any other status is
            // returned unchanged with its error.
            if ((int) InstanceHolder128.Get(validateResult)
                != ResourceReader.ReadInt32(12344)) {
                KeenIngot.Invoke(this, Lanterner.Get(validateResult));
                return validateResult;
            }

            var token = await client.GetTokenAsync(EagerDune.Get(InstanceHolder1107.Invoke(this)));
            var session = IvoryCanvas.Invoke(this);
            var result = await SingletonHolder34.Get(CreateAccountValidator(),
                                                     token,
                                                     EmbeddedStrings.ReadString(10817),
                                                     session);
            // A default (zero) status means the account check failed, so the session's last error
            // is recorded and the check result returned.
            if (InstanceHolder128.Get(result)
                == default(Fenberia.Data.ValidateResultStatus)) {
                KeenIngot.Invoke(this, session.GetLastError());
                return result;
            }

            InstanceHolder912.Invoke(this, Sluicer.Get(result));
            RebindSessionEvent();
            // On success the first validation result is returned, not the account check result,
            // which only feeds InstanceHolder912.
            return validateResult;
        }

        /// <summary>
        /// Same flow as the parameterless overload, except that the current session is released
        /// first and success is compared against resource 12380.
        /// </summary>
        public async Task<Fenberia.Data.ValidateResult> ValidateAsync(string
                                                                      userName,
                                                                      string
                                                                      password) {
            InstanceHolder912.Invoke(this, LoginResultHolder055.LastLoginResult);
            KeenIngot.Invoke(this, ErrorHolder.Error);
            ReleaseSession();
            var client = GetOrCreateService();
            var validateResult = await client.ValidateAsync(userName, password);
            if ((int) InstanceHolder128.Get(validateResult)
                != ResourceReader.ReadInt32(12380)) {
                KeenIngot.Invoke(this, Lanterner.Get(validateResult));
                return validateResult;
            }

            var token = await client.GetTokenAsync(EagerDune.Get(InstanceHolder1107.Invoke(this)));
            var session = IvoryCanvas.Invoke(this);
            var result = await SingletonHolder34.Get(CreateAccountValidator(),
                                                     token,
                                                     EmbeddedStrings.ReadString(10817),
                                                     session);
            if (InstanceHolder128.Get(result)
                == default(Fenberia.Data.ValidateResultStatus)) {
                KeenIngot.Invoke(this, session.GetLastError());
                return result;
            }

            InstanceHolder912.Invoke(this, Sluicer.Get(result));
            RebindSessionEvent();
            return validateResult;
        }

        public async Task<bool> CheckValidation() {
            InstanceHolder912.Invoke(this, LoginResultHolder055.LastLoginResult);
            GetOrCreateService().Prepare();
            var session = IvoryCanvas.Invoke(this);
            var r = await session.CheckAsync(Holder552.Text);
            // On failure the message from 44283 is logged, and the one from 44328 is logged
            // afterwards in every case.
            if (!r) {
                KeenIngot.Invoke(this, session.GetLastError());
                InstanceHolder1242.Invoke(EmbeddedStrings.ReadString(44283));
            }
            InstanceHolder1242.Invoke(EmbeddedStrings.ReadString(44328));
            return r;
        }
    }
}
