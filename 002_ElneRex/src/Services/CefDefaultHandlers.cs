/*
 * Holds one lifespan, request and load handler instance each, created once when the class is first
 * used, so every caller reading these properties gets the same shared objects.
 */
namespace ElneRex.Services
{
	using CefSharp;
	using ElneRex.CefHandlers;
	
	public static class CefDefaultHandlers
	{
		private static readonly ILifeSpanHandler lifeSpanHandler = new CommonLifeSpanHandler();
		private static readonly IRequestHandler requestHandler = new CommonRequestHandler();
		private static readonly ILoadHandler loadHandler = new CommonLoadHandler();
		
		public static ILifeSpanHandler LifeSpanHandler
		{
			get { return lifeSpanHandler; }
		}

		public static IRequestHandler RequestHandler
		{
			get { return requestHandler; }
		}

		public static ILoadHandler LoadHandler
		{
			get { return loadHandler; }
		}
	}
}
