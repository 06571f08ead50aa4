using System;
using System.Threading.Tasks;
using Fenberia.Controls;
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using Fenberia.Data.Models.NPData;
using ElneRex.Models.MPlayer;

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
			if (NPService.Current.ServiceRegion == ServiceRegions.NCS)
			{
				return true;
			}

			if (profile.GamePlayAgreementLevel >= 1)
			{
				return true;
			}

			// Only reached when the region is not NCS and the profile's level is below 1; a null
			// result means the call itself failed.
			GamePlayAgreementResult result = await NPService.Current.RecordGamePlayAgreement(launcher.GameCode);

			if (result == null)
			{
				ViewModelMediator.Instance.SetStartGameResponse(StartGameResponseCodes.Failed);
				ErrorResult error = NPService.Current.GetError();
				// With no error available the alert gets an empty message; otherwise title and
				// content are joined with no separator.
				string text = (error == null ? string.Empty : $"{error.ErrorTitle}{error.ErrorContent}");
				await CreateAndShowAlertPrompt(CysaNoError.UnknownError, text, false, null);
				return false;
			}

			//if not agreed, show prompt and return false
			if (result.ErrorCodeId != GamePlayAgreementResult.SuccessResultValue)
			{
				ViewModelMediator.Instance.SetStartGameResponse(StartGameResponseCodes.AgreementRequired);

				dynamic resources = LanguageResources.Current;
				switch (await PopupHelper.ShowConfirmResult(resources.GamePlayAgreementPromptWindowTitle, resources.GamePlayAgreementPromptTitle, resources.GamePlayAgreementPromptContent))
				{
					case ConfirmWindowResult.OK:
						string url = launcher.GameHomeUrl + "/login";
						await OpenWebPageAsync(url, null);
						break;
					case ConfirmWindowResult.Cancel:
						break;
					default:
						// Any confirm result other than OK or Cancel throws here rather than being
						// treated as a refusal.
						throw new ArgumentOutOfRangeException();
				}

				// Even after the agreement page is opened the start is refused, so the player must
				// start the game again.
				return false;
			}

			return true;
		}
	}
}
