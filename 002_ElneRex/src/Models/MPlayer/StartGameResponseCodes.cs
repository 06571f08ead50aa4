/*
 * Start-game result codes grouped by hundreds: 0 is success, the 100s cover pending, playing and
 * not installed, the 200s game status, the 300s game service, the 400s account, the 500s secondary
 * authentication, and the 600s and 700s the launcher.
 */
namespace ElneRex.Models.MPlayer
{
	public enum StartGameResponseCodes
	{
		Success,
		/// <summary>
		/// Members after an explicit value count up by one, so PlayingGame is 102 and
		/// NotInstalledGame is 103.
		/// </summary>
		PendingStartGame = 101,
		PlayingGame,
		NotInstalledGame,
		GameStatusUpdate = 201,
		GameStatusLanguagePackUpdate,
		GameStatusModifiedFile,
		GameStatusFailExeFile,
		GameStatusFailExeFileByOverlayOn,
		GameStatusFailExeFileByOverlayOff,
		GameStatusFailPresenceId,
		GameServiceMaintenance = 301,
		GameServicePreDownload,
		GameServiceSuspended,
		GameServiceEndOfService,
		GameServiceAvailableTime,
		GameServiceFailReadyTestUser,
		GameServiceFailStartTestUser,
		GameServiceGameEndTest,
		AccountStatusUnknown = 401,
		AccountStatusGameRating,
		AccountStatusGameMature,
		AccountStatusGameParentalAgree,
		AccountStatusBlackAccount,
		AccountExpiredSubscription,
		/// <summary>
		/// This group runs from 501 to 510, ending with SecondaryAuthFIDOServiceError.
		/// </summary>
		SecondaryAuthDeviceError = 501,
		SecondaryAuthDeviceModified,
		SecondaryAuthDeviceUnRegistered,
		SecondaryAuthOtherService,
		SecondaryAuthFIDOError,
		SecondaryAuthFIODNetworkError,
		SecondaryAuthFIDOConnectError,
		SecondaryAuthFIDOCancel,
		SecondaryAuthFIDOReject,
		SecondaryAuthFIDOServiceError,
		LauncherServiceError = 601,
		LauncherKick = 701,
		LauncherExit,
		LauncherSelfUpdate,
		LauncherCrash,
		/// <summary>
		/// 999 stands apart from every numbered group.
		/// </summary>
		Undefined = 999
	}
}
