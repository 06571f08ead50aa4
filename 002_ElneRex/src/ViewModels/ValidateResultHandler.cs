/*
 * Callback type that receives a validation outcome as a single bool.
 */
namespace ElneRex.ViewModels
{
	public delegate void ValidateResultHandler(bool result);
}
