using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Fenberia.Data;
using Fenberia.Data.Models.NPData;
using ElneRex;
using ElneRex.ViewModels;

namespace Core
{
    /// <summary>
    /// Proxies of the sign-in state kept by LauncherServiceLocator.
    /// </summary>
    internal sealed class LocatorLoginResultWriter
    {
        internal static void Invoke(LauncherServiceLocator locator, LoginResult loginResult)
        {
            locator.LoginResult = loginResult;
        }
    }

    internal sealed class LocatorLastErrorWriter
    {
        internal static void Invoke(LauncherServiceLocator locator, ErrorResult error)
        {
            locator.LastError = error;
        }
    }

    internal sealed class ValidateTokenLoginCaller
    {
        internal static Task<ValidateResult> Get(AccountValidator validator, TokenResult authnToken, string providerCode, ApiGate apiGate)
        {
            return validator.ValidateTokenLoginAccount(authnToken.Token, providerCode, apiGate);
        }
    }
    internal sealed class ContextGameReader
    {
        internal static Game Invoke(LauncherServiceLocator locator)
        {
            return locator.ContextGame;
        }
    }

    internal sealed class GameAppIdReader
    {
        internal static string Get(Game game)
        {
            return game.AppId;
        }
    }

    internal sealed class ApiGateReader
    {
        internal static ApiGate Invoke(LauncherServiceLocator locator)
        {
            return locator.GetApiGate();
        }
    }

    internal sealed class GetUserProfileCaller
    {
        internal static Task<GetUserProfileResult> Call(LauncherServiceLocator locator)
        {
            return locator.GetUserProfileAsync();
        }
    }

    internal sealed class GetGameGroupsCaller
    {
        internal static Task<IList<GameGroup>> Call(ILauncherServiceProvider provider, bool needRefresh, Predicate<Game> gameFilter)
        {
            return provider.GetGameGroupAsync(needRefresh, gameFilter);
        }
    }

    internal sealed class NullGameFilterHolder
    {
        /// <summary>
        /// Never assigned, so it stays null: no game filter.
        /// </summary>
        internal static Predicate<Game> Filter;
    }
}
