/*
 * Code-behind for the device authentication signup view; it does nothing beyond loading its
 * markup-defined content.
 */
using System.Windows.Controls;

namespace ElneRex.Dialogs.SecondaryAuthentication
{
    public partial class DeviceAuthSignupView : UserControl
    {
        public DeviceAuthSignupView()
        {
            InitializeComponent();
        }
    }
}
