/*
 * Runs a secondary authentication step for a session and reports whether it passed. The account's
 * auth mode is read from the service, each offered method is tried through an authenticator built
 * by the factory, and the mode is then read again to decide the result. Attempts are logged as
 * telemetry, and the launcher's signed-in user goes to the authenticators through the shared
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core;
using JetBrains.Annotations;
using Fenberia.Data.Enums;
using Fenberia.Data.Models.NPData;
using Fenberia.Infrastructure;
using ElneRex.ViewModels;

namespace ElneRex.Services
{
    public class SecondaryAuthController
    {
        private readonly SecondaryAuthService _secondaryAuthService;
        private readonly IAuthenticatorFactory _authenticatorFactory;
        private readonly IAppInsights _appInsights;
        private readonly ILauncherServiceProvider _launcherServiceProvider;

        /// <summary>
        /// All four dependencies are required, so a null one throws here instead of failing later
        /// during authentication.
        /// </summary>
        public SecondaryAuthController([NotNull] SecondaryAuthService secondaryAuthService, [NotNull] IAuthenticatorFactory authenticatorFactory,
            [NotNull] IAppInsights appInsights, [NotNull] ILauncherServiceProvider launcherServiceProvider)
        {
            _launcherServiceProvider = launcherServiceProvider ?? throw new ArgumentNullException(nameof(launcherServiceProvider));
            _secondaryAuthService = secondaryAuthService ?? throw new ArgumentNullException(nameof(secondaryAuthService));
            _authenticatorFactory = authenticatorFactory ?? throw new ArgumentNullException(nameof(authenticatorFactory));
            _appInsights = appInsights ?? throw new ArgumentNullException(nameof(appInsights));
        }

        public static string AuthFailed;

        public static string AuthApproved;

        /// <summary>
        /// Returns true only when a fresh read of the mode, on this call or a nested one, finds it
        /// missing or None; times limits how many rounds of attempts run.
        /// </summary>
        public async Task<bool> AuthenticateAsync(string sessionId, int times = 1)
        {
            try
            {
                var authMode = await _secondaryAuthService.GetAccountAuthMode(sessionId);

                if (authMode == null)
                {
                    return true;
                }
                if (authMode.AuthenticationMethod == SecondaryAuthType.None)
                {
                    return true;
                }

                // This check comes after the mode test, so a times of zero still returns true for
                // an account that needs no secondary auth.
                if (times <= 0)
                {
                    _appInsights.TrackEvent($"{nameof(SecondaryAuthController)}-times out of range");
                    return false;
                }


                // The primary method is tried first, then the offered alternatives; a method
                // listed in both places is tried twice.
                var availableAuthTypes = new List<SecondaryAuthType>();

                availableAuthTypes.Add(authMode.AuthenticationMethod);
                if (authMode.AvailableAuthenticationMethods != null)
                {
                    if (authMode.AvailableAuthenticationMethods.Any())
                    {
                        availableAuthTypes.AddRange(authMode.AvailableAuthenticationMethods);
                    }
                }

                var authContext = new SecondaryAuthContext(sessionId, availableAuthTypes);
                // The signed-in user the sign-in flow stored; a device approval is sent for this user.
                authContext.UserId = _launcherServiceProvider.LoginResult?.UserId;


                foreach (var authMethod in availableAuthTypes)
                {
                    authContext.SetCurrentAuth(authMethod);

                    var authenticator = _authenticatorFactory.CreateAuthenticator(authMethod);

                    if ((await authenticator.AuthenticateAsync(authContext)))
                    {
                        _appInsights.TrackEvent($"{ nameof(SecondaryAuthController)}-attempted", new Dictionary<string, string>
                        {
                            {"Session Id", sessionId },
                            {"Auth Method", authMethod.ToString() },
                        });
                        break;
                    }

                    // When an authenticator fails and reports that it cannot move on, the loop
                    // ends and later methods are not tried.
                    if (!authenticator.CanNext)
                    {
                        break;
                    }
                }

                // The loop's result is not returned directly; the mode is read again with one
                // fewer round. With the default times of 1, the nested call gets 0 and returns
                // true only if the mode is now missing or None.
                if (await AuthenticateAsync(sessionId, times: times - 1))
                {
                    return true;
                }

                return false;
            }
            catch (OperationCanceledException ocEx)
            {
                // A cancellation during any await is reported as failure, while other exception
                // types reach the caller.
                Console.Error.WriteLine(ocEx.ToString());
                return false;
            }


        }
    }
}
