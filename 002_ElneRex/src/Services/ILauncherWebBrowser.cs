using System.Threading.Tasks;
using Fenberia.Data;

namespace ElneRex.Services
{
	public interface ILauncherWebBrowser
	{
		/// <summary>
		/// The title defaults to null when no title is supplied.
		/// </summary>
		Task NavigateAsync(UriInfo uri, string title = null);

		/// <summary>
		/// A popup page opens outside the launcher; any other page as NavigateAsync opens it.
		/// </summary>
		Task OpenBrowser(UriInfo uri, bool isPopup);
	}
}
