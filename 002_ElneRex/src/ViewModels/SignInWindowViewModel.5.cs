using GalaSoft.MvvmLight.Messaging;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using Fenberia.Data.Models.Login;
using ElneRex.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ElneRex.ViewModels
{
	public partial class SignInWindowViewModel : LauncherViewModelBase
	{
		/// <summary>
		/// Holds the game that MatchesContinent tests continents against; Game must be set before
		/// the predicate is used.
		/// </summary>
		private sealed class GameFilterClosure
		{
			public Game Game;

			/// <summary>
			/// True for a real continent the game is not published in; PublishContinent.None never
			/// matches.
			/// </summary>
			internal bool MatchesContinent(PublishContinentData d)
			{
				if (d.Id != PublishContinent.None)
				{
					return !Game.Region.IsPublishedIn(d.Id);
				}
				return false;
			}
		}

		private async void Loaded()
		{
			IList<SavedUserId> savedUserIds = PersistedAccountsManager.GetSavedUserIds();
			if (savedUserIds != null)
			{
				base.IsOtherAccountSigningInVisible = savedUserIds.Any();
				bool? success = await loadFromSave(TransactionScheduler.ExecutionPriority.Speed);
				MessengerInstance.Send<string>("Busy_Waiting_Done");
				// Re-read after the saved sign-in attempt, since that attempt can change the saved
				// list.
				IList<SavedUserId> enumerable = PersistedAccountsManager.GetSavedUserIds();
				if (enumerable == null)
				{
					Properties.Settings.Default.LastSignedInAccount = string.Empty;
					MessengerInstance.Send<string>("Turn_On_Sign_In_Mode");
					base.IsOtherAccountSigningInVisible = false;
				}
				else
				{
					bool? flag = success;
					// A null result counts neither as success nor failure, so sign-in mode is not
					// forced.
					if (flag == false)
					{
						Properties.Settings.Default.LastSignedInAccount = string.Empty;
						MessengerInstance.Send<string>("Turn_On_Sign_In_Mode");
						// First() throws if no continents are installed.
						this.SelectedContinent = base.InstalledContinents.First();
					}
					base.IsOtherAccountSigningInVisible = enumerable.Any();
				}
			}
		}

		private async void loadFromSaveWithPassword(object p)
		{
			// A different account from the last one signed in starts the full sign-in flow
			// instead.
			if (!string.Equals(Properties.Settings.Default.LastSignedInAccount, Email))
			{
				Sign_In(Platform.SignInStartPressed);
				MessengerInstance.Send<string>("Busy_Authenticating_Credentials");
				return;
			}
			PasswordBox passwordBox = p as PasswordBox;
			ResetMessageState();
			base.IsSigningInTo2Steps = false;
			await Task.Delay(500);
			Username = Platform.Username;
			// An empty or missing password clears the box and leaves loading, the same as a failed
			// check.
			if (!(await CheckSignInAsync()) || passwordBox == null || string.IsNullOrEmpty(passwordBox.Password))
			{
				if (passwordBox != null)
				{
					passwordBox.Password = string.Empty;
				}
				SetLoadingStateAsync(false, false);
				return;
			}
			LoginAsync(LoginType.Email, passwordBox, null, "TwoStepLoading_Reason_SignInAttempt");
		}
	}
}
