/*
 * Backs the secondary-authentication dashboard. The constructor takes a title link and the
 * per-method status view models from the provider. It also creates a command that opens the title
 * link through the launcher's web browser. In design mode only the null checks run, leaving Title,
 * Items and NavigateCommand null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Fenberia.Controls.Infrastructure;
using Fenberia.Data;
using JetBrains.Annotations;
using GalaSoft.MvvmLight;
using ElneRex.Services;

namespace ElneRex.ViewModels.SecondaryAuthentication
{
    public class SecondaryAuthDashboardViewModel : ViewModelBase
    {
        private readonly ILauncherWebBrowser _launcherWebBrowser;
        private readonly ISecondaryAuthProvider _secondaryAuthProvider;

        private IEnumerable<SecondaryAuthServiceStatusViewModelBase> _items;

        private UriInfo _uri;
        private readonly UriInfo _title;

        #region Constructor / Destructor

        public SecondaryAuthDashboardViewModel(
            [NotNull] ILauncherWebBrowser launcherWebBrowser,
            [NotNull] ISecondaryAuthProvider secondaryAuthProvider)
        {
            _launcherWebBrowser = launcherWebBrowser ?? throw new ArgumentNullException(nameof(launcherWebBrowser));
            _secondaryAuthProvider = secondaryAuthProvider ?? throw new ArgumentNullException(nameof(secondaryAuthProvider));

            // The null checks above run first, so even the designer must supply both services.
            if (IsInDesignMode)
            {
                return;
            }

            // _title is readonly and set only here, so Title never changes after construction.
            _title = _secondaryAuthProvider.TitleInfo;
            Items = _secondaryAuthProvider.Items;
            // NavigateAsync receives Title and null as its second argument; the lambda reads Title
            // each time the command executes.
            NavigateCommand = new AsyncRelayCommand(() => _launcherWebBrowser.NavigateAsync(Title, null));
        }

        #endregion Constructor / Destructor

        #region Public properties

        public UriInfo Title => _title;

        public ICommand NavigateCommand { get; }

        public IEnumerable<SecondaryAuthServiceStatusViewModelBase> Items
        {
            get { return _items; }
            // MvvmLight's Set stores the value and raises PropertyChanged for Items only when the
            // new value differs from the old one.
            set { Set(() => Items, ref _items, value); }
        }

        #endregion Public properties
    }
}
