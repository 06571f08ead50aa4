/*
 * Dialog that loads its XAML and takes DialogWindowBase's Escape and centering behaviour.
 */
using System.Windows;

namespace ElneRex.Dialogs
{
    public partial class WebBrowserWindow : DialogWindowBase
    {
        public WebBrowserWindow()
        {
            InitializeComponent();
        }
    }
}
