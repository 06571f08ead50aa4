/*
 * Code-behind for the secondary authentication dashboard view; its constructor only loads the
 * content defined in markup.
 */
using System.Windows.Controls;

namespace ElneRex.Dialogs.SecondaryAuthentication
{
    public partial class SecondaryAuthDashboardView : UserControl
    {
        public SecondaryAuthDashboardView()
        {
            InitializeComponent();
        }
    }
}
