/*
 * Backs a dialog that hosts a CefSharp browser. The constructors store the target address, view
 * size and sign-in flag, and subscribe to custom-scheme URL messages. The view's loaded command
 * then works out the address that is bound to Uri: when NeedSso is set, the stored address first
 * goes through the third-party sign-in URL factory, and otherwise it is used as is. A caller ends
 * the dialog with SetResult, which stores the request context and sets DialogResult on the UI
 * thread. Setting DialogResult removes the message subscription.
 */
using Fenberia.Data;
using JetBrains.Annotations;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ElneRex.Messaging;
using ElneRex.Services;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using CefSharp;
using Formula.Services.ThirdPartySignIn;

namespace ElneRex.ViewModels
{
    public class WebBrowserViewModel : DialogViewModelBase, IWebBrowserTaskSource
    {

        /// <summary>
        /// Fallback for Uri whenever Uri is assigned null or an empty string; it is null itself if
        /// the launcher or its settings are missing.
        /// </summary>
        private readonly string _defaultUri = Launcher.Instance?.Settings?.HomeUrl;

        private readonly Size _defaultViewSize =
            new Size(ResourceWeb.WebMainWidth, ResourceWeb.WebMainHeight);

        /*
         * Public
         */

        public WebBrowserViewModel(string uri, bool needSso = true)
        {
            Initialize(_defaultViewSize.Width, _defaultViewSize.Height, uri, needSso);
        }

        public WebBrowserViewModel(Size size, string uri, bool needSso = true)
        {
            // The field initializers have already run by this point, so these assignments replace
            // their values before Initialize is called.
            _defaultUri = Launcher.Instance?.Settings?.HomeUrl;
            _defaultViewSize = new Size(ResourceWeb.WebWidth, ResourceWeb.WebHeight);
            Initialize(size.Width, size.Height, uri, needSso);
        }

        public string Uri
        {
            get { return _uri; }
            // An empty value is never stored: assigning "" stores _defaultUri instead, and change
            // notification is raised only if that differs from the current value.
            set { Set(() => Uri, ref _uri, string.IsNullOrEmpty(value) ? _defaultUri : value); }
        }

        public ILifeSpanHandler LifeSpanHandler
        {
            get { return _lifeSpanHandler; }
            set { Set(() => LifeSpanHandler, ref _lifeSpanHandler, value); }
        }

        public ILoadHandler LoadHandler
        {
            get { return _loadHandler; }
            set { Set(() => LoadHandler, ref _loadHandler, value); }
        }

        public IRequestHandler RequestHandler
        {
            get { return _requestHandler; }
            set { Set(() => RequestHandler, ref _requestHandler, value); }
        }

        public string OverrideCss
        {
            get { return _overrideCss; }
            set { Set(() => OverrideCss, ref _overrideCss, value); }
        }

        public Size ViewSize
        {
            get { return _viewSize; }
            set
            {
                // A side of zero or less is rejected, so Size(0, 600) throws. Because Initialize
                // goes through this setter, both constructors throw for such sizes too.
                if (value.Width <= 0 || value.Height <= 0)
                {
                    throw new ArgumentException();
                }

                Set(() => ViewSize, ref _viewSize, value);
            }
        }

        public override bool? DialogResult
        {
            protected set
            {
                base.DialogResult = value;
                // Any assigned result, whether true, false or null, ends the subscription to
                // custom-scheme messages.
                Cleanup();
            }
        }

        public WebRequestContext RequestContext
        {
            // Callers see WebRequestContext.Default until SetResult has stored a context.
            get { return _requestContext ?? WebRequestContext.Default; }
            private set { Set(() => RequestContext, ref _requestContext, value); }
        }

        public ICommand LoadedAsyncCommand
        {
            get { return _loadedAsyncCommand; }
            set { Set(() => LoadedAsyncCommand, ref _loadedAsyncCommand, value); }
        }

        public bool NeedSso
        {
            get { return _needSso; }
            set { Set(() => NeedSso, ref _needSso, value); }
        }

        public void SetResult([NotNull] WebRequestContext context)
        {
            if (context == null)
            {
                throw new ArgumentException($"{nameof(context)} cannot be null");
            }

            // BeginInvoke queues the work on the UI dispatcher and returns at once. The context is
            // stored before DialogResult, so it is already in place when DialogResult changes.
            DispatcherOperation op = System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                RequestContext = context;
                DialogResult = true;
            }));
        }

        /*
         * Privates
         */

        private void Initialize(int width, int height, string uri, bool needSso)
        {
            ThirdPartyUri = uri;
            ViewSize = new Size(width, height);
            NeedSso = needSso;
            // The Task from OnLoadedAsync is not awaited, so when the sign-in URL has to be
            // fetched, the command returns before Uri is set.
            LoadedAsyncCommand = new RelayCommand(() => OnLoadedAsync());
            Messenger.Default.Register<CustomSchemeUrlMessage>(this, OnCustomSchemeUrlMessage);
        }

        protected virtual async Task OnLoadedAsync()
        {
            if (NeedSso)
            {
                // ThirdPartyUri stays unchanged; only the sign-in URL built from it is bound to
                // the browser.
                Uri = await ThirdPartySignInUrlFactory.GetGgsIndexUrl(ThirdPartyUri, true);
            }
            else
            {
                Uri = ThirdPartyUri;
            }
        }

        private void Cleanup()
        {
            Messenger.Default.Unregister<CustomSchemeUrlMessage>(this, OnCustomSchemeUrlMessage);
        }
        
        private void OnCustomSchemeUrlMessage(CustomSchemeUrlMessage message)
        {
            // Messages are only logged; no navigation or result follows from them.
            AldeNo.Logger.Instance.Debug($"[WebBrowserViewModel.OnCustomSchemeUrlMessage] {message}");
        }

        /*
         * Fields
         */

        private WebRequestContext _requestContext;

        private ILifeSpanHandler _lifeSpanHandler;
        private string _uri;
        private ICommand _loadedAsyncCommand;
        private ILoadHandler _loadHandler;
        private IRequestHandler _requestHandler;
        private Size _viewSize;
        private bool _needSso;
        private string _overrideCss;

        private string ThirdPartyUri;
    }
}
