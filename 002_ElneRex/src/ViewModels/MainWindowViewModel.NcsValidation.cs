/*
 * Checks, for the NCS service region only, whether a game start may proceed, prompting the user
 * when the LastAppMode setting or the game token fails its check.
 */
using System;
using System.Threading.Tasks;
using Fenberia.Controls;
using Fenberia.Data;
using ElneRex.Models.MPlayer;
using ElneRex.MPlayerAgent;
using Core;

namespace ElneRex.ViewModels
{
	public partial class MainWindowViewModel : LauncherViewModelBase
	{
		private async Task<bool> DoValidatingForNCS()
		{
			if (LauncherServiceLocatorReader.Invoke().GetServiceRegion() != ServiceRegions.NCS)
				return true;
			string configValue;
			// A null setting or any value other than "2" shows the prompt, while "2" skips it.
			if (!((configValue = System.Configuration.ConfigurationManager.AppSettings["LastAppMode"]) != null && configValue == "2"))
			{
				MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.SecondaryAuthDeviceUnRegistered;
				var r = await ConfirmWindow.ShowAsync(configValue, "", "", "");
				// Any result other than Ok ends the start attempt: the processing status is
				// released and false is returned.
				if (r != ConfirmWindowResult.Ok)
				{
					MPlayerAgentManager.Instance.ReleaseProcessingStartGameStatus();
					return false;
				}
			}

			// A null token from the locator counts as a failure and leads to the same
			// prompt-and-release path as the setting check.
			var refursh = await LauncherServiceLocatorReader.Invoke().GetTokenAsync(launcher.GameCode) != null;
			if (!refursh)
			{
				MPlayerAgentManager.Instance.StartGameResponseCode = StartGameResponseCodes.SecondaryAuthDeviceUnRegistered;

				var r = await ConfirmWindow.ShowAsync("", "", "", "");
				if (r != ConfirmWindowResult.Ok)
				{
					MPlayerAgentManager.Instance.ReleaseProcessingStartGameStatus();
					return false;
				}
			}

			return true;
		}
	}
}
