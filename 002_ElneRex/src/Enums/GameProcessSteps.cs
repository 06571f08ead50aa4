/*
 * Names four game stages, declared in the order install, update, file check, start.
 */
namespace ElneRex.Enums
{
	public enum GameProcessSteps
	{
		Install,
		Update,
		FileCheck,
		Start
	}
}
