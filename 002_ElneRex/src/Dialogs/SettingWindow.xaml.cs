namespace ElneRex.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    
    public class SettingWindow : Window, System.Windows.Markup.IComponentConnector
    {
        internal SettingWindow RootWindow;

        internal System.Windows.Controls.Image StatusImage;

        internal System.Windows.Controls.TabControl SettingsTabs;

        internal System.Windows.Controls.ScrollViewer ContentScroller;

        internal System.Windows.Controls.TextBlock TertiaryLabel;

        internal System.Windows.Controls.TextBlock SecondaryLabel;

        internal Fenberia.Controls.PlaceHolderTextBox LiveChatInput;

        internal Fenberia.Controls.PlaceHolderTextBox WebcamInput;

        internal System.Windows.Controls.TextBlock PrimaryLabel;

        internal Fenberia.Controls.WidgetPositionSelector LiveChatPositionSelector;

        internal Fenberia.Controls.WidgetPositionSelector WebcamPositionSelector;

#pragma warning disable 612, 618
        private bool _contentLoaded;
        public SettingWindow()
        {
            this.InitializeComponent();

            if (ViewModel == null)
            {
                return;
            }

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.ValidateCompleted += (d) =>
            {
                if (!d)
                {
                    ScrollToVisibleLabel();
                }
            };

            StatusImage.Visibility = global::System.Windows.Visibility.Hidden;
        }

        public ViewModels.SettingWindowViewModel ViewModel
        {
            get { return this.DataContext as ViewModels.SettingWindowViewModel; }
            set { this.DataContext = value; }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName == nameof(ViewModels.SettingWindowViewModel.LiveChatWidgetRect))
            {
                LiveChatInput.Focus();
                return;
            }

            if (propertyName == nameof(ViewModels.SettingWindowViewModel.WebcamWidgetRect))
            {
                WebcamInput.Focus();
            }
        }

        private bool IsAnyLabelVisible()
        {
            bool isVisible = (this.PrimaryLabel.Visibility == global::System.Windows.Visibility.Visible
                             || this.SecondaryLabel.Visibility == global::System.Windows.Visibility.Visible
                             || this.TertiaryLabel.Visibility == global::System.Windows.Visibility.Visible);
            return isVisible;
        }
        private async void ScrollToVisibleLabel()
        {
            if (!IsAnyLabelVisible())
            {
                return;
            }

            List<double> scrollValues = new List<double>();

            UIElement content = this.ContentScroller.Content as UIElement;
            if (content == null)
            {
                return;
            }

            await Task.Delay(100);

            if (PrimaryLabel.Visibility == global::System.Windows.Visibility.Visible)
            {
                Point p = PrimaryLabel.TranslatePoint(new Point(0, 0), content);
                double wp = p.Y - this.ContentScroller.VerticalOffset - this.ContentScroller.ActualHeight / 2;
                scrollValues.Add(wp);
            }

            if (SecondaryLabel.Visibility == global::System.Windows.Visibility.Visible)
            {
                Point p = SecondaryLabel.TranslatePoint(new Point(0, 0), content);
                double wp = p.Y - this.ContentScroller.VerticalOffset - this.ContentScroller.ActualHeight / 2;
                scrollValues.Add(wp);
            }

            if (TertiaryLabel.Visibility == global::System.Windows.Visibility.Visible)
            {
                Point p = TertiaryLabel.TranslatePoint(new Point(0, 0), content);
                double wp = p.Y - this.ContentScroller.VerticalOffset - this.ContentScroller.ActualHeight / 2;
                scrollValues.Add(wp);
            }

            if(scrollValues.Count > 0)
            {
                double s = scrollValues.Min();
                this.ContentScroller.ScrollToVerticalOffset(this.ContentScroller.VerticalOffset + s);
            }
        }

        private void LiveChatWidgetPositionSelector_OnIsSelectedChanged(object sender, EventArgs e)
        {
            if (LiveChatPositionSelector.IsSelected)
            {
                WebcamPositionSelector.IsSelected = false;
            }
        }

        private void WebcamWidgetPositionSelector_OnIsSelectedChanged(object sender, EventArgs e)
        {
            if (WebcamPositionSelector.IsSelected)
            {
                LiveChatPositionSelector.IsSelected = false;
            }
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/QuavaVel;component/dialogs/settingwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Dialogs\SettingWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCodeAttribute()]
        internal System.Delegate CreateEventDelegate(Type delegateType, string handler)
        {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [DebuggerNonUserCodeAttribute()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
            this.RootWindow = ((SettingWindow)(target));
            return;
            case 2:
            this.StatusImage = ((System.Windows.Controls.Image)(target));
            return;
            case 3:
            this.SettingsTabs = ((System.Windows.Controls.TabControl)(target));
            return;
            case 4:
            this.ContentScroller = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 5:
            this.TertiaryLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.SecondaryLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 7:
            this.LiveChatInput = ((Fenberia.Controls.PlaceHolderTextBox)(target));
            return;
            case 8:
            this.WebcamInput = ((Fenberia.Controls.PlaceHolderTextBox)(target));
            return;
            case 9:
            this.PrimaryLabel = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 10:
            this.LiveChatPositionSelector = ((Fenberia.Controls.WidgetPositionSelector)(target));
            
            #line 261 "..\..\..\Dialogs\SettingWindow.xaml"
            this.LiveChatPositionSelector.OnIsSelectedChanged += new EventHandler(this.LiveChatWidgetPositionSelector_OnIsSelectedChanged);
            
            #line default
            #line hidden
            return;
            case 11:
            this.WebcamPositionSelector = ((Fenberia.Controls.WidgetPositionSelector)(target));
            
            #line 284 "..\..\..\Dialogs\SettingWindow.xaml"
            this.WebcamPositionSelector.OnIsSelectedChanged += new EventHandler(this.WebcamWidgetPositionSelector_OnIsSelectedChanged);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
