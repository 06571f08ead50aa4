/*
 * Three game-button states; None is zero, so an unset value reads as None.
 */
namespace ElneRex.Enums
{
	public enum MainGameButtonStatus
	{
		None,
		StartGame,
		PlayingGame
	}
}
