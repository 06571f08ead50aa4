/*
 * Builds a MyProfile from the NCS data provider's current login and two virtual currency queries,
 * which are awaited one after another. A null login result gives an empty user name and a null
 * user id. Both balances go through FormatBalance, and the image address joins a region-chosen
 * prefix, the user id and a shared suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core;
using Fenberia.Data.Models.NPData;
using NCDataProviders.Interfaces;
using NCDataProviders.NCS;
using AldeNo;
namespace ElneRex.Models
{
	public class NCSMyProfileService : IMyProfileService
	{
		public async Task<MyProfile> GetMyProfile()
		{
			MyProfile profile = new MyProfile();
			LoginResult loginResult = NCSDataProvider.Instance.LoginResult;
			profile.UserName = loginResult == null ? string.Empty : loginResult.UserName;

			// The two currency queries differ only in the flag passed, each read from resources
			// and tested against zero.
			VirtualCurrencyResult currency = await NCSDataProvider.Instance.GetVirtualCurrency(ResourceReader.ReadInt32(21544) != 0);
			profile.Balance = FormatBalance(currency);

			VirtualCurrencyResult bonusCurrency = await NCSDataProvider.Instance.GetVirtualCurrency(ResourceReader.ReadInt32(21556) != 0);
			profile.BonusBalance = FormatBalance(bonusCurrency);

			LoginResult account = NCSDataProvider.Instance.LoginResult;
			string userId = account == null ? null : account.UserId;
			if ((int)LauncherSettings.Instance.ServiceRegion == ResourceReader.ReadInt32(21568))
			{
				profile.ProfileImageUrl = string.Concat(EmbeddedStrings.ReadString(54869), userId, EmbeddedStrings.ReadString(54982));
			}
			else
			{
				profile.ProfileImageUrl = string.Concat(EmbeddedStrings.ReadString(55015), userId, EmbeddedStrings.ReadString(54982));
			}
			return profile;
		}

		/// <summary>
		/// A null result yields a stored fallback text and a null list yields empty, while an empty
		/// list sums to 0 before being formatted.
		/// </summary>
		private static string FormatBalance(VirtualCurrencyResult currency)
		{
			if (currency == null)
			{
				return EmbeddedStrings.ReadString(39493);
			}
			IList<BalanceInfo> balances = currency.Balances;
			if (balances == null)
			{
				return string.Empty;
			}
			return balances.Sum(d => d.Balance).ToString(EmbeddedStrings.ReadString(54864));
		}
	}
}
