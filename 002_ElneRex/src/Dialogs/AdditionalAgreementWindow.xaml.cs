/*
 * A dialog window that exposes its DataContext as an AdditionalAgreementDialogViewModel (null for
 * any other type) and forwards SetParam calls to that DataContext through Fenberia.Data.IParams.
 */
using ElneRex.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// AdditionalAgreementWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AdditionalAgreementWindow : Window, Fenberia.Data.IParams
    {
        public AdditionalAgreementWindow() : base()
        {
            InitializeComponent();
        }

        public AdditionalAgreementDialogViewModel ViewModel
        {
            get { return DataContext as AdditionalAgreementDialogViewModel; }
        }
        public void SetParam(object parameter)
        {
            var target = DataContext;
            // A null DataContext or parameter is skipped, but a non-null DataContext that lacks
            // IParams throws InvalidCastException at the cast.
            if (target == null || parameter == null)
            {
                return;
            }
            ((Fenberia.Data.IParams)target).SetParam(parameter);
        }
    }
}
