/*
 * A WPF window that embeds a CefSharp WinForms browser through a WindowsFormsHost and drives it
 * with dependency properties. Each property change callback casts the sender and forwards the new
 * value to an instance method that loads a URL, shows or hides a caption button, or subscribes to
 * the browser's title. Values set from XAML during InitializeComponent arrive before _Browser is
 * assigned, so those browser calls return early, and the Loaded handler replays the title and URL
 * state. WebContentUrl must be non-empty by the time the window loads, or Loaded throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using CefSharp;
using CefSharp.WinForms;


namespace ElneRex.Views
{
    public partial class WebContentWindow
    {
        /// <summary>
        /// Default true matches Window.ShowInTaskbar, so the callback runs only when a caller
        /// actually changes the value.
        /// </summary>
        public static readonly DependencyProperty ShowInTaskBarProperty =
            DependencyProperty.Register(
                "ShowInTaskBar",
                typeof(bool),
                typeof(WebContentWindow),
                new PropertyMetadata(true, OnShowInTaskBarPropertyChanged));

        public static readonly DependencyProperty WebContentUrlProperty =
            DependencyProperty.Register(
                "WebContentUrl",
                typeof(string),
                typeof(WebContentWindow),
                new PropertyMetadata(null, OnWebContentUrlPropertyChanged));

        /// <summary>
        /// The callback fires only on a change from this default, so MaximizeButton keeps its XAML
        /// visibility until AllowMaximize is set to true at least once.
        /// </summary>
        public static readonly DependencyProperty AllowMaximizeProperty =
            DependencyProperty.Register(
                "AllowMaximize",
                typeof(bool),
                typeof(WebContentWindow),
                new PropertyMetadata(false, OnAllowMaximizePropertyChanged));

        public static readonly DependencyProperty AllowMinimizeProperty =
            DependencyProperty.Register(
                "AllowMinimize",
                typeof(bool),
                typeof(WebContentWindow),
                new PropertyMetadata(false, OnAllowMinimizePropertyChanged));

        public static readonly DependencyProperty UseContentTitleProperty =
            DependencyProperty.Register(
                "UseContentTitle",
                typeof(bool),
                typeof(WebContentWindow),
                new PropertyMetadata(false, OnUseContentTitlePropertyChanged));

        /// <summary>
        /// Set once in the constructor and used by every browser-facing method; each of them
        /// returns early when it is null.
        /// </summary>
        private ChromiumWebBrowser _Browser;

        /// <summary>
        /// Guards the one-time title sync in WebContentWindow_Loaded, since Loaded can be raised
        /// more than once.
        /// </summary>
        private bool _HadLoaded = false;

        public WebContentWindow(ChromiumWebBrowser browser)
        {
            this.InitializeComponent();

            // The browser is a WinForms control, so it needs a WindowsFormsHost to sit inside the
            // WPF HostGrid.
            var host = new System.Windows.Forms.Integration.WindowsFormsHost();
            host.Child = browser;
            this.HostGrid.Children.Add(host);

            this._Browser = browser;

            this.Loaded += WebContentWindow_Loaded;
        }

        #region Dependency Properties

        public bool ShowInTaskBar
        {
            get
            {
                return (bool)this.GetValue(ShowInTaskBarProperty);
            }

            set
            {
                this.SetValue(ShowInTaskBarProperty, value);
            }
        }

        private static void OnShowInTaskBarPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;
            if (null == window)
            {
                return;
            }

            window.ShowInTaskbar = (bool)e.NewValue;
        }

        public string WebContentUrl
        {
            get
            {
                return (string)this.GetValue(WebContentUrlProperty);
            }

            set
            {
                this.SetValue(WebContentUrlProperty, value);
            }
        }

        private static void OnWebContentUrlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WebContentWindow window = d as WebContentWindow;
            if (null == window)
            {
                return;
            }

            window.ChageWebContentUrl((string)e.NewValue);
        }

        /// <summary>
        /// A null URL loads about:blank rather than passing null to the browser. An empty string is
        /// passed on as it is.
        /// </summary>
        private void ChageWebContentUrl(string contentUrl)
        {
            if (null == this._Browser)
            {
                return;
            }

            string url = contentUrl ?? "about:blank";

            this._Browser.Load(url);
        }

        public bool AllowMaximize
        {
            get
            {
                return (bool)this.GetValue(AllowMaximizeProperty);
            }

            set
            {
                this.SetValue(AllowMaximizeProperty, value);
            }
        }

        private static void OnAllowMaximizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WebContentWindow window = d as WebContentWindow;
            if (null == window)
            {
                return;
            }

            window.ChangeAllowMaximize((bool)e.NewValue);
        }

        private void ChangeAllowMaximize(bool allowMaximize)
        {
            this.MaximizeButton.Visibility = allowMaximize ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool AllowMinimize
        {
            get
            {
                return (bool)this.GetValue(AllowMinimizeProperty);
            }

            set
            {
                this.SetValue(AllowMinimizeProperty, value);
            }
        }

        private static void OnAllowMinimizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WebContentWindow window = d as WebContentWindow;
            if (null == window)
            {
                return;
            }

            window.ChangeAllowMinimze((bool)e.NewValue);
        }

        /// <summary>
        /// Same visibility mapping as ChangeAllowMaximize: false collapses the button, so it takes
        /// no layout space.
        /// </summary>
        private void ChangeAllowMinimze(bool allowMinimze)
        {
            this.MinimizeButton.Visibility = allowMinimze ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool UseContentTitle
        {
            get
            {
                return (bool)this.GetValue(UseContentTitleProperty);
            }

            set
            {
                this.SetValue(UseContentTitleProperty, value);
            }
        }

        private static void OnUseContentTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WebContentWindow window = d as WebContentWindow;
            if (null == window)
            {
                return;
            }

            window.ChangeUseContentTitle((bool)e.NewValue);
        }

        /// <summary>
        /// Unsubscribing first keeps repeated calls from attaching the handler twice. For example,
        /// calling with true, true, false leaves zero subscriptions, not one.
        /// </summary>
        private void ChangeUseContentTitle(bool useContentTitle)
        {
            if (null == this._Browser)
            {
                return;
            }

            this._Browser.TitleChanged -= this._Browser_TitleChanged;
            if (true == useContentTitle)
            {
                this._Browser.TitleChanged += this._Browser_TitleChanged;
            }
        }

        #endregion Dependency Properties

        /// <summary>
        /// Replaces the browser's request handler outright. Passing null clears it, and nothing is
        /// chained to the previous handler.
        /// </summary>
        public void ChangeRequestHandler(IRequestHandler requestHandler)
        {
            if (null == this._Browser)
            {
                return;
            }

            this._Browser.RequestHandler = requestHandler;
        }

        public void ChangeLifeSpanHandler(ILifeSpanHandler lifeSpanHandler)
        {
            if (null == this._Browser)
            {
                return;
            }

            this._Browser.LifeSpanHandler = lifeSpanHandler;
        }

        #region Event Handling

        private void _Browser_TitleChanged(object sender, TitleChangedEventArgs e)
        {
            string title = e.Title;
            this.ChangeTitle(title);
        }

        /// <summary>
        /// The browser can raise TitleChanged off the WPF dispatcher thread, so the update is
        /// queued with BeginInvoke instead of touching Title directly. Both the window Title and
        /// the ContentHost caption receive the same text.
        /// </summary>
        private void ChangeTitle(string title)
        {
            if (null == title)
            {
                title = string.Empty;
            }

            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                this.Title = title;
                this.ContentHost.Content = title;
            }));
        }

        /// <summary>
        /// On the first load, re-applying Title and UseContentTitle covers values that were set
        /// while _Browser was still null. The URL is loaded again on every Loaded, not only the
        /// first.
        /// </summary>
        private void WebContentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (false == this._HadLoaded)
            {
                this.ChangeTitle(this.Title);
                this.ChangeUseContentTitle(this.UseContentTitle);
            }
            this._HadLoaded = true;

            // Both null and "" throw here, so the about:blank fallback in ChageWebContentUrl is
            // never reached from this path.
            if (string.IsNullOrEmpty(this.WebContentUrl))
            {
                throw new Exception();
            }

            this.ChageWebContentUrl(this.WebContentUrl);
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// DragMove lets the borderless window be moved by dragging its top area. It must be called
        /// while the left button is down, which this event ensures.
        /// </summary>
        private void TopView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Toggles only between Normal and Maximized. When the window is Minimized, a click does
        /// nothing.
        /// </summary>
        private void MaximizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Normal)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            else if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        #endregion Event Handling
    }
}
