/*
 * A dialog window whose ViewModel property reads and writes its DataContext, reading null for any
 * other type, and whose SetParam forwards a parameter to that DataContext through
 * Fenberia.Data.IParams.
 */
using ElneRex.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// ConnectedAccountWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ConnectedAccountWindow : Window, Fenberia.Data.IParams
    {
        public ConnectedAccountWindow() : base()
        {
            InitializeComponent();
        }
        public ConnectedAccountWindowViewModel ViewModel
        {
            get { return DataContext as ConnectedAccountWindowViewModel; }
            set { DataContext = value; }
        }
        public void SetParam(object parameter)
        {
            var target = DataContext;
            // Null input is skipped; a DataContext that does not implement IParams makes the cast
            // below throw InvalidCastException.
            if (target == null || parameter == null)
            {
                return;
            }
            ((Fenberia.Data.IParams)target).SetParam(parameter);
        }
    }
}
