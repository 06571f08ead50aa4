/*
 * Base for device-authentication dialogs; sets an empty localized title on construction.
 */
using System.Windows;

namespace ElneRex.ViewModels.SecondaryAuthentication
{
    public class DeviceAuthViewModelBase : CommonDialogViewModelBase
    {
        public DeviceAuthViewModelBase()
        {
            Title = LocalizationManager.Strings.Empty;
        }
    }
}
