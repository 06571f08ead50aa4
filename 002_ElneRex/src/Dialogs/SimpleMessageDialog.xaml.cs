namespace ElneRex.Dialogs
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    public class SimpleMessageDialog : Window, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.Grid TopView;

        internal System.Windows.Controls.StackPanel ButtonPanel;

        internal System.Windows.Controls.Button CloseButton;
        
        internal System.Windows.Controls.TextBlock MessageText;

#pragma warning disable 612, 618
        private bool _contentLoaded;

        public SimpleMessageDialog()
        {
            this.InitializeComponent();
            ResizeMode = global::System.Windows.ResizeMode.NoResize;
            OnMessageChanged(Message);
        }
        
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(SimpleMessageDialog), new PropertyMetadata(null, OnMessagePropertyChanged));
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        private static void OnMessagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SimpleMessageDialog dlg = d as SimpleMessageDialog;
            if (dlg == null)
            {
                return;
            }

            dlg.OnMessageChanged((string)e.NewValue);
        }

        private void OnMessageChanged(string message)
        {
            if (MessageText == null)
            {
                return;
            }

            MessageText.Text = message;
        }

        private void TopView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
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

            System.Uri resourceLocater = new System.Uri("/QuavaVel;component/dialogs/simplemessagedialog.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Dialogs\SimpleMessageDialog.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [DebuggerNonUserCodeAttribute()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
            this.TopView = ((System.Windows.Controls.Grid)(target));

            #line 221 "..\..\..\Dialogs\SimpleMessageDialog.xaml"
            this.TopView.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TopView_MouseLeftButtonDown);

            #line default
            #line hidden
            return;
            case 2:
            this.ButtonPanel = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 3:
            this.CloseButton = ((System.Windows.Controls.Button)(target));
            
            #line 250 "..\..\..\Dialogs\SimpleMessageDialog.xaml"
            this.CloseButton.Click += new RoutedEventHandler(this.CloseButton_Click);
            
            #line default
            #line hidden
            return;
            case 4:
            this.MessageText = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
