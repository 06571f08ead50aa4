using System;
using System.Threading.Tasks;
using Fenberia.Controls;
using Fenberia.Data;
using ElneRex.Models.MPlayer;

namespace ElneRex.ViewModels
{
	public partial class MainWindowViewModel : LauncherViewModelBase
	{
		/// <summary>
		/// Pre-launch check; true lets the launch continue, false means the user declined a
		/// verification prompt and the start-game info has already been hidden.
		/// </summary>
		private async Task<bool> DoValidatingForNCS()
		{
			if (ConfigurationManager.GetServiceRegion(GameType.Model.PlatformEnable.GameId) != ServiceRegions.NCS)
				return true;
			string configValue;
			// Passes only when the stored value reads and equals "2"; a missing entry falls
			// through to the prompt.
			if (!(ConfigHelper.Instance.GetValue(GameType, GameType.Model.PlatformEnable.UserName, "LastAppMode", string.Empty, out configValue) && configValue == "2"))
			{
				MPlayerErrorHandler.AddError(StartGameResponseCodes.NCS_NeedVerification);
				var r = await ShowNeedVerificationHintAsync(configValue, "", "", "");
				if (r != ConfirmWindowResult.Ok)
				{
					hideStartGameInfo();
					return false;
				}
			}

			// Still runs after a confirmed prompt, so one launch can show two prompts.
			var refursh = await GameClient.RefreshNcsTokenAsync();
			if (!refursh)
			{
				MPlayerErrorHandler.AddError(StartGameResponseCodes.NCS_NeedVerification);

				var r = await ShowNeedVerificationHintAsync("", "", "", "");
				if (r != ConfirmWindowResult.Ok)
				{
					hideStartGameInfo();
					return false;
				}
			}

			return true;
		}
	}
}
