/*
 * Forwards the launcher's account, market-consent, device and role requests to the NP data
 * provider, and invalidates the user token when a call yields no result. Each wrapper awaits one
 * provider call. On a null result, or false for device registration, it passes that provider's
 * token to InvalidateUserToken and then returns the result unchanged. GetMyRoles builds on
 * GetUserRoles.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;

#region LauncherServiceLocator

namespace ElneRex.ViewModels
{
	public partial class LauncherServiceLocator : ViewModelBase, ILauncherServiceProvider
	{
		public async Task<GetUserProfileResult> GetUserProfile()
		{
			// Holding the provider in a local means the token invalidated below belongs to the
			// same provider instance that served the call.
			var provider = NPDataProvider;
			var result = await provider.GetUserProfile();

			if (result == null)
			{
				InvalidateUserToken(provider.GetUserToken());
			}
			return result;
		}

		public async Task<MarketAgreeResult> MarketAgree(string accountId)
		{
			var provider = NPDataProvider;
			var result = await provider.MarketAgree(accountId);

			if (result == null)
			{
				InvalidateUserToken(provider.GetUserToken());
			}
			return result;
		}

		public async Task<bool> RegisterDevice(string machineId)
		{
			var provider = NPDataProvider;
			var result = await provider.RegisterDevice(machineId);

			// Device registration reports failure as false rather than null.
			if (!result)
			{
				InvalidateUserToken(provider.GetUserToken());
			}
			return result;
		}

		public async Task<GetUserRolesResult> GetUserRoles(string gameCode, string gameRegion)
		{
			var provider = NPDataProvider;
			var result = await provider.GetUserRoles(gameCode, gameRegion);
			if (result == null)
			{
				InvalidateUserToken(provider.GetUserToken());
			}
			return result;
		}

		public async Task<GetUserRolesResult> GetRoles(string gameCode, string gameRegion)
		{
			var provider = NPDataProvider;
			var result = await provider.GetRoles(gameCode, gameRegion);
			if (result == null)
			{
				InvalidateUserToken(provider.GetUserToken());
			}
			return result;
		}

		public async Task<IEnumerable<MyRoles>> GetMyRoles(Game game)
		{
			// The game's abbreviation serves as the game code with an empty region, and a null
			// result reaches AsMyRoles after the token was invalidated.
			var result = await GetUserRoles(game.GameAbbr(), "");

			return result.AsMyRoles();
		}
	}
}
#endregion
