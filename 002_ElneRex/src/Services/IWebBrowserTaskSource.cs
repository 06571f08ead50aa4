/*
 * Receiver that is handed a web request context through SetResult.
 */
namespace ElneRex.Services
{
	public interface IWebBrowserTaskSource
	{
		void SetResult(WebRequestContext context);
	}
}
