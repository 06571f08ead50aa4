/*
 * Decides whether a game launch may go ahead based on the user's play agreement. The NCS service
 * region and profiles with an agreement level of 1 or more pass without a service call. Otherwise
 * the launcher service is asked, and on failure or refusal the agent's start-game response code is
 * set before an error or prompt is shown.
 */
using System;
using System.Threading.Tasks;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;
using ElneRex.Helpers;
using Core;

namespace ElneRex.ViewModels
{
	public partial class MainWindowViewModel : LauncherViewModelBase
	{
		/// <summary>
		/// Checks and records the user's agreement to play the game.
		/// </summary>
		/// <returns>True if the game may be started; otherwise false.</returns>
		private async Task<bool> CheckGamePlayAgreement(UserProfile profile)
		{
			if (LauncherServiceLocatorReader.Invoke().GetServiceRegion() == ServiceRegions.NCS)
			{
				return true;
			}

			if (profile.GamePlayAgreementLevel >= 1)
			{
				return true;
			}

			GamePlayAgreementResult result = await LauncherServiceLocatorReader.Invoke().GetGamePlayAgreement(launcher.GameCode);

			if (result == null)
			{
				// A null result means the service call failed. The service's LastError, if
				// present, supplies the title and content, joined with no separator.
				MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.LauncherServiceError;
				ErrorResult error = LauncherServiceLocatorReader.Invoke().LastError;
				string text = (error == null ? string.Empty : $"{error.ErrorTitle}{error.ErrorContent}");
				await ShowLauncherErrorCaller.Invoke(CysaNoError.UnknownError, text, false, null);
				return false;
			}

			//if not agreed, show prompt and return false
			if (result.ErrorCodeId != GamePlayAgreementResult.SuccessResultValue)
			{
				// This is set before the prompt, so it is recorded whichever button the user
				// picks.
				MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.AccountStatusGameParentalAgree;

				dynamic resources = LocalizationManager.Strings;
				switch (await PopupHelper.ShowConfirmResult((string)resources.GamePlayAgreementPromptWindowTitle, (string)resources.GamePlayAgreementPromptTitle, (string)resources.GamePlayAgreementPromptContent))
				{
					case ConfirmWindowResult.OK:
						// OK opens the game home URL with "/login" appended. The launch is still
						// refused.
						string url = launcher.GameHomeUrl + "/login";
						await NavigateAsync(url);
						break;
					case ConfirmWindowResult.Cancel:
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				return false;
			}

			return true;
		}
	}
}
