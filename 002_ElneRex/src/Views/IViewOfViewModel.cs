/*
 * Gives code that holds a view a single operation on it: closing it.
 */
namespace ElneRex.Views
{
	public interface IViewOfViewModel
	{
		void Close();
	}
}
