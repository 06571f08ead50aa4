/*
 * Resumes a remembered session when the sign-in window loads, and signs a saved account back in
 * with a typed password. Loaded asks the locator to resume the last login and validates the
 * result. It then reads the saved ids again to decide whether to clear the remembered account
 * name, switch to sign-in mode and offer another account. loadFromSaveWithPassword sends any name
 * other than the last signed-in one down the normal sign-in path; otherwise it checks sign-in and
 * logs in by email.
 */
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
using ElneRex.Helpers;

namespace ElneRex.ViewModels
{
	public partial class SignInWindowViewModel : LauncherViewModelBase
	{
		private sealed class GameFilterClosure
		{
			public Game Game;

			/// <summary>
			/// Returns true only for a real continent that is missing from the game's publish
			/// continents; None always gives false.
			/// </summary>
			internal bool MatchesContinent(PublishContinentData d)
			{
				if (d.Id != PublishContinent.None)
				{
					return !GetPublishContinentsForGame(Game).Exists(c => c.Continent == d.Id);
				}
				return false;
			}
		}

		private async void Loaded()
		{
			IList<SavedUserId> savedUserIds = AccountManager.GetSavedAccountIds();
			if (savedUserIds != null)
			{
				IsOtherAccountSigningInVisible = savedUserIds.Any();
				bool? success = await HandleLoginValidationAsync(await Locator.ResumeLoginAsync());
				MessengerInstance.Send<string>("Busy_Waiting_Done");
				// The list is read again after the resume attempt. A null list clears the
				// remembered account and falls back to sign-in mode.
				IList<SavedUserId> enumerable = AccountManager.GetSavedAccountIds();
				if (enumerable == null)
				{
					Properties.Settings.Default.LastSignedInAccount = string.Empty;
					MessengerInstance.Send<string>("Turn_On_Sign_In_Mode");
					IsOtherAccountSigningInVisible = false;
				}
				else
				{
					bool? flag = success;
					// Only an explicit false resets the form; a null result leaves the current
					// mode unchanged.
					if (flag == false)
					{
						Properties.Settings.Default.LastSignedInAccount = string.Empty;
						MessengerInstance.Send<string>("Turn_On_Sign_In_Mode");
						this.SelectedPublishContinent = PublishContinents.First();
					}
					IsOtherAccountSigningInVisible = enumerable.Any();
				}
			}
		}

		private async void loadFromSaveWithPassword(object p)
		{
			if (!string.Equals(Properties.Settings.Default.LastSignedInAccount, LoginName))
			{
				SignInBtnClicked(LoginType.Normal, p as PasswordBox, LoginName, null);
				MessengerInstance.Send<string>("Busy_Authenticating_Credentials");
				return;
			}
			PasswordBox passwordBox = p as PasswordBox;
			ResetMessageState();
			IsSigningInTo2Steps = false;
			await Task.Delay(500);
			LoginName = Properties.Settings.Default.LastSignedInAccount;
			// If the check fails or no password was typed, the box is cleared and loading stops,
			// so no login is attempted.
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

		private bool isOtherAccountSigningInVisible;
		private bool isSigningInTo2Steps;

		/// <summary>True while remembered ids exist, so signing in with another account is offered.</summary>
		public bool IsOtherAccountSigningInVisible
		{
			get => isOtherAccountSigningInVisible;
			set => Set(() => IsOtherAccountSigningInVisible, ref isOtherAccountSigningInVisible, value);
		}

		/// <summary>True while a sign-in waits for its second step.</summary>
		public bool IsSigningInTo2Steps
		{
			get => isSigningInTo2Steps;
			set => Set(() => IsSigningInTo2Steps, ref isSigningInTo2Steps, value);
		}
	}
}
