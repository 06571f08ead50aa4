using System.Windows;
using System.Windows.Controls;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// CommonDialogWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CommonDialogWindow : DialogWindowBase
    {
        /// <summary>
        /// Escape handling and centring come from DialogWindowBase.
        /// </summary>
        public CommonDialogWindow()
        {
            InitializeComponent();
        }
    }
}
