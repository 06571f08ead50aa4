namespace ElneRex.ViewModels.SecondaryAuthentication
{
    /// <summary>
    /// Asks for the e-mail address this device is registered with; the address is read once the
    /// dialog has closed with OK.
    /// </summary>
    public class DeviceAuthSignupViewModel : DeviceAuthViewModelBase
    {
        private string _eMailInput;

        public string EMailInput
        {
            get => _eMailInput;
            set => Set(() => EMailInput, ref _eMailInput, value);
        }
    }
}
