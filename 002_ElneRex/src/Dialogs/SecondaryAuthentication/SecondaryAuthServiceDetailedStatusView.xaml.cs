/*
 * Picks one of three visual states from two flags: IsInUse, inherited from the base class, and
 * IsRegisteredDevice, declared here. Each flag's change handler calls UpdateVisualState with the
 * changed flag's new value and the other flag's current value. As a result, the state always
 * reflects both flags, whichever one changed last. Command is only stored here for binding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElneRex.Dialogs.SecondaryAuthentication
{
    public partial class SecondaryAuthServiceDetailedStatusView : SecondaryAuthServiceStatusViewBase
    {
        /// <summary>
        /// These names must match visual states declared in the markup; GoToState returns false and
        /// leaves the current state unchanged when no state with the given name is found.
        /// </summary>
        private static string InUseRegisteredDeviceVisualStateName = "A.c93c942700f90ffef7af8065f30366687.cb370f562f3b32e1c4cd476c28b907803";
        private static string InUseUnregisteredDeviceVisualStateName = "A.c93c942700f90ffef7af8065f30366687.c6ea1fba3c982eaac0e9ad5668c22b6ac";
        private static string NotInUseVisualStateName = "A.c93c942700f90ffef7af8065f30366687.c395b9a730bb656f4875aaf781b3fdf2e";

        public static readonly DependencyProperty IsRegisteredDeviceProperty =
            DependencyProperty.Register(
                "IsRegisteredDevice",
                typeof(bool),
                typeof(SecondaryAuthServiceDetailedStatusView),
                new FrameworkPropertyMetadata(false, OnIsRegisteredDevicePropertyChanged));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(SecondaryAuthServiceDetailedStatusView),
                new PropertyMetadata(null));

        /// <summary>
        /// Overrides IsInUse metadata for this type with the same default of false; WPF merges
        /// property-changed callbacks with the base metadata, so the base forwarding to
        /// OnIsInUseChanged still runs.
        /// </summary>
        static SecondaryAuthServiceDetailedStatusView()
        {
            SecondaryAuthServiceStatusViewBase.IsInUseProperty.OverrideMetadata(
                typeof(SecondaryAuthServiceDetailedStatusView),
                new FrameworkPropertyMetadata(false));
        }

        public SecondaryAuthServiceDetailedStatusView()
        {
            InitializeComponent();
        }

        public bool IsRegisteredDevice
        {
            get { return (bool)GetValue(IsRegisteredDeviceProperty); }
            set { SetValue(IsRegisteredDeviceProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void OnIsRegisteredDevicePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SecondaryAuthServiceDetailedStatusView;
            if (view == null)
            {
                return;
            }
            // The handler takes the new registration value from the event arguments, because the
            // property is still changing; view.IsInUse supplies the other input.
            view.UpdateVisualState(view.IsInUse, (bool)e.NewValue);
        }

        protected override void OnIsInUseChanged(bool isInUse)
        {
            UpdateVisualState(isInUse, IsRegisteredDevice);
        }

        /// <summary>
        /// Example: isInUse true with isRegisteredDevice false selects the in-use unregistered
        /// state, while isInUse false selects the not-in-use state whatever the registration.
        /// Passing false to GoToState switches without transitions.
        /// </summary>
        private void UpdateVisualState(bool isInUse, bool isRegisteredDevice)
        {
            if (isInUse)
            {
                var stateName = isRegisteredDevice ? InUseRegisteredDeviceVisualStateName : InUseUnregisteredDeviceVisualStateName;
                var changed = VisualStateManager.GoToState(this, stateName, false);
            }
            else
            {
                var changed = VisualStateManager.GoToState(this, NotInUseVisualStateName, false);
            }
        }
    }
}
