/*
 * Switches between an in-use and a not-in-use visual state each time the base class reports an
 * IsInUse change, keeping no state of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElneRex.Dialogs.SecondaryAuthentication
{
    public partial class SecondaryAuthServiceStatusView : SecondaryAuthServiceStatusViewBase
    {
        private static string InUseVisualStateName = "A.c42af1d03848638d5b4771c588dfe8039.c36cc4491149b6ef8b525b20e07eb1f9e";
        private static string NotInUseVisualStateName = "A.c42af1d03848638d5b4771c588dfe8039.c395b9a730bb656f4875aaf781b3fdf2e";

        /// <summary>
        /// Overrides IsInUse metadata with the same default of false; the base callback is merged
        /// in, so OnIsInUseChanged still fires.
        /// </summary>
        static SecondaryAuthServiceStatusView()
        {
            SecondaryAuthServiceStatusViewBase.IsInUseProperty.OverrideMetadata(
                typeof(SecondaryAuthServiceStatusView),
                new FrameworkPropertyMetadata(false));
        }

        public SecondaryAuthServiceStatusView()
        {
            InitializeComponent();
        }

        protected override void OnIsInUseChanged(bool isInUse)
        {
            // True maps to the in-use state and false to the not-in-use one, and the switch
            // happens immediately without transitions.
            string stateName = isInUse ? InUseVisualStateName : NotInUseVisualStateName;
            bool changed = VisualStateManager.GoToState(this, stateName, false);
        }
    }
}
