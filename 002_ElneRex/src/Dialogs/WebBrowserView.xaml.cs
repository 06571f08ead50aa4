/*
 * Hosts the Browser element as a UserControl whose page address, CSS override and CefSharp load,
 * request and life-span handlers are dependency properties. Each change callback casts the sender
 * to WebBrowserView and passes the new value to an instance method that applies it to Browser. The
 * constructor binds Uri to the Uri path of the DataContext. On Loaded, it runs the
 * LoadedAsyncCommand of a WebBrowserViewModel DataContext. The CSS override reaches the page only
 * through a CommonLoadHandler that Browser holds at the time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using ElneRex.CefHandlers;
using ElneRex.Services;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// WebBrowserView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WebBrowserView : UserControl
    {
        /// <summary>
        /// Setting Uri to null throws ArgumentNullException from the change callback. The page is
        /// loaded only when the view is already loaded; a value set before that is not loaded by
        /// this code.
        /// </summary>
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri", typeof(string), typeof(WebBrowserView), new PropertyMetadata(OnUriChanged));
        /// <summary>
        /// Change callbacks do not run for a default value, so this code never assigns this default
        /// handler to Browser; Browser gets a handler only when LifeSpanHandler is set to a
        /// different value.
        /// </summary>
        public static readonly DependencyProperty LifeSpanHandlerProperty = DependencyProperty.Register("LifeSpanHandler", typeof(ILifeSpanHandler), typeof(WebBrowserView), new PropertyMetadata(CefDefaultHandlers.LifeSpanHandler, OnLifeSpanHandlerChanged));
        /// <summary>
        /// Like the other handler defaults, this one is not assigned to Browser until
        /// RequestHandler changes.
        /// </summary>
        public static readonly DependencyProperty RequestHandlerProperty = DependencyProperty.Register("RequestHandler", typeof(IRequestHandler), typeof(WebBrowserView), new PropertyMetadata(CefDefaultHandlers.RequestHandler, OnRequestHandlerChanged));
        /// <summary>
        /// This default instance is created once in the metadata and shared by every
        /// WebBrowserView; it is not assigned to Browser until LoadHandler is set.
        /// </summary>
        public static readonly DependencyProperty LoadHandlerProperty = DependencyProperty.Register("LoadHandler", typeof(ILoadHandler), typeof(WebBrowserView), new PropertyMetadata(new CommonLoadHandler(), OnLoadHandlerChanged));
        public static readonly DependencyProperty OverrideCssProperty = DependencyProperty.Register("OverrideCss", typeof(string), typeof(WebBrowserView), new PropertyMetadata(OnOverrideCssChanged));

        public WebBrowserView()
        {
            InitializeComponent();
            // Joined to its view model (the dialog's DataContext): its address, loaded once the view is.
            SetBinding(UriProperty, new System.Windows.Data.Binding(nameof(Uri)));
            // Runs again each time the view is loaded, for example after it is removed from the
            // visual tree and added back. Nothing runs when the DataContext is another type or the
            // command is null.
            Loaded += (s, e) => (DataContext as ViewModels.WebBrowserViewModel)?.LoadedAsyncCommand?.Execute(null);
        }

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
        public ILoadHandler LoadHandler
        {
            get { return (ILoadHandler)GetValue(LoadHandlerProperty); }
            set { SetValue(LoadHandlerProperty, value); }
        }
        public IRequestHandler RequestHandler
        {
            get { return (IRequestHandler)GetValue(RequestHandlerProperty); }
            set { SetValue(RequestHandlerProperty, value); }
        }
        public ILifeSpanHandler LifeSpanHandler
        {
            get { return (ILifeSpanHandler)GetValue(LifeSpanHandlerProperty); }
            set { SetValue(LifeSpanHandlerProperty, value); }
        }
        public string OverrideCss
        {
            get { return (string)GetValue(OverrideCssProperty); }
            set { SetValue(OverrideCssProperty, value); }
        }
        /// <summary>
        /// The value is the address of the page (the view model's Uri) and is navigated to. A null
        /// or empty string leaves the current page unchanged.
        /// </summary>
        private void LoadUri(string uri)
        {
            if (!string.IsNullOrEmpty(uri))
            {
                Browser.Load(uri);
            }
        }

        private static void OnOverrideCssChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WebBrowserView)?.OnOverrideCssChanged((string)e.NewValue);
        }

        /// <summary>
        /// The CSS goes to the handler Browser holds at this moment, so LoadHandler must be set
        /// before OverrideCss. A handler assigned afterwards does not receive it, and any other
        /// handler type ignores the value.
        /// </summary>
        private void OnOverrideCssChanged(string css)
        {
            if (Browser.LoadHandler is CommonLoadHandler c)
            {
                c.OverrideCss = css;
            }
        }

        private static void OnLoadHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var well = d as WebBrowserView;
            if (well == null) return;
            well.OnLoadHandlerChanged((ILoadHandler)e.NewValue);
        }

        private void OnLoadHandlerChanged(ILoadHandler loadHander)
        {
            // Null is passed to Browser as is, and the OverrideCss held by the replaced
            // CommonLoadHandler is not copied to the new handler.
            Browser.LoadHandler = loadHander;
        }

        private static void OnRequestHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var well = d as WebBrowserView;
            if (well == null) return;
            well.OnRequestHandlerChanged((IRequestHandler)e.NewValue);
        }
        private void OnRequestHandlerChanged(IRequestHandler requestHandler)
        {
            Browser.RequestHandler = requestHandler;
        }

        private static void OnUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                throw new ArgumentNullException("The target uri can not be null.");
            }
            var well = d as WebBrowserView;
            if (well == null) return;
            well.OnUriChanged((string)e.NewValue);
        }
        private void OnUriChanged(string uri)
        {
            if (IsLoaded)
            {
                LoadUri(uri);
            }
        }

        private static void OnLifeSpanHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var well = d as WebBrowserView;
            if (well == null) return;
            well.OnLifeSpanHandlerChanged((ILifeSpanHandler)e.NewValue);
        }

        private void OnLifeSpanHandlerChanged(ILifeSpanHandler lifeSpanHandler)
        {
            // As with the request handler, null is assigned to Browser as is, and only a change
            // from the previous LifeSpanHandler value reaches this point.
            Browser.LifeSpanHandler = lifeSpanHandler;
        }
    }
}
