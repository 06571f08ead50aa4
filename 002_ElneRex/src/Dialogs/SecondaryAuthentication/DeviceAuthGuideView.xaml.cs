/*
 * Code-behind for the device authentication guide view; it only loads the markup-defined content.
 */
using System.Windows.Controls;

namespace ElneRex.Dialogs.SecondaryAuthentication
{
    public partial class DeviceAuthGuideView : UserControl
    {
        public DeviceAuthGuideView()
        {
            InitializeComponent();
        }
    }
}
