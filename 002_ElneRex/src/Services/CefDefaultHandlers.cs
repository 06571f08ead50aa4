namespace ElneRex.Services
{
	using CefSharp;
	
	/// <summary>
	/// Each handler is created once per process and shared by every browser that takes these
	/// defaults, so handlers must not hold per-browser state.
	/// </summary>
	public static class CefDefaultHandlers
	{
		private static readonly ILifeSpanHandler lifeSpanHandler = new CefLifeSpanHandler();
		private static readonly IRequestHandler requestHandler = new CefRequestHandler();
		private static readonly ILoadHandler loadHandler = new CefLoadHandler();
		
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
