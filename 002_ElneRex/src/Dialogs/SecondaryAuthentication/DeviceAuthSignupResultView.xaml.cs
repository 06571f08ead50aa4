/*
 * Code-behind for the device authentication signup result view; its constructor only loads the
 * markup-defined content.
 */
using System.Windows.Controls;

namespace ElneRex.Dialogs.SecondaryAuthentication
{
    public partial class DeviceAuthSignupResultView : UserControl
    {
        public DeviceAuthSignupResultView()
        {
            InitializeComponent();
        }
    }
}
