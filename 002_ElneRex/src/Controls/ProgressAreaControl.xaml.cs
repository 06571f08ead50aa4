/*
 * Code-behind for a WPF progress-area control that drives one shared tooltip popup, swaps between
 * two sets of buttons by width, and forwards region choices to its view model. The popup's IsOpen
 * is set by mouse hover on the level-update button, by changes in the visibility of two grids, and
 * by an external release call, so whichever of these fires last decides its state. The control
 * relies on DataContext being a ProgressAreaViewModel for the reset and region-selection paths. A
 * static class supplies the visual-state name strings used for social login buttons.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Fenberia.Data;
using ElneRex.Events;
using ElneRex.ViewModels;
using AldeNo;

namespace ElneRex.Controls
{
    /// <summary>
    /// Interaction logic for ProgressAreaControl.xaml
    /// </summary>
    public partial class ProgressAreaControl : UserControl
    {
        /// <summary>
        /// Width threshold in device-independent pixels: anything strictly narrower switches to the
        /// compact button layout.
        /// </summary>
        private static int StandardWidth = 530;

        #region Constructors

        public ProgressAreaControl()
        {
            InitializeComponent();
            // Hover opens the tooltip and leaving closes it; the two visibility subscriptions
            // below also set the same popup, so state is shared.
            LevelUpdateButton.MouseEnter += LevelUpdateButtonOnMouseEnter;
            LevelUpdateButton.MouseLeave += LevelUpdateButtonOnMouseLeave;
            StartGameGrid.IsVisibleChanged += StartGameButtonIsVisibleChanged;
            ButtonGrid.IsVisibleChanged += ButtonGridOnIsVisibleChanged;
        }

        private void ButtonGridOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The popup follows ButtonGrid's visibility directly, opening when it is shown and
            // closing when it is hidden or collapsed.
            TooltipPopup.IsOpen = ButtonGrid.Visibility == Visibility.Visible;
        }

        private void StartGameButtonIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // When the start button is not visible the popup is left unchanged; otherwise it opens
            // only while StartGameGrid is hidden.
            if (StartGameButton.IsVisible)
            {
                TooltipPopup.IsOpen = !StartGameGrid.IsVisible;
            }
        }

        private void LevelUpdateButtonOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            TooltipPopup.IsOpen = false;
        }

        private void LevelUpdateButtonOnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            TooltipPopup.IsOpen = true;
        }

        private void ProgressAreaControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width 529.5 gives the compact set (Secondary, Fourth, Fifth, Sixth visible; Primary
            // and Tertiary collapsed); width 530 gives the reverse.
            PrimaryButton.Visibility = e.NewSize.Width < StandardWidth ? Visibility.Collapsed : Visibility.Visible;
            SecondaryButton.Visibility = e.NewSize.Width < StandardWidth ?  Visibility.Visible : Visibility.Collapsed;
            TertiaryButton.Visibility = e.NewSize.Width < StandardWidth ? Visibility.Collapsed : Visibility.Visible;
            FourthButton.Visibility = e.NewSize.Width < StandardWidth ?  Visibility.Visible : Visibility.Collapsed;
            FifthButton.Visibility = e.NewSize.Width < StandardWidth ?  Visibility.Visible : Visibility.Collapsed;
            SixthButton.Visibility = e.NewSize.Width < StandardWidth ?  Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Null whenever DataContext is missing or of another type, so callers below need the view
        /// model assigned first.
        /// </summary>
        public ProgressAreaViewModel ViewModel => DataContext as ProgressAreaViewModel;
       
        #endregion

        #region Methods

        public async Task ResetAllAsync()
        {
            await ViewModel.HideUpdateInProgressControltAsync();
        }

        public void ReleaseHoveringItemIfActive()
        {
            TooltipPopup.IsOpen = false;
        }

        private void GameRegionComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is cleared, so nothing is forwarded in that
            // case.
            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            // Items that are not a region entry are ignored rather than raising an error.
            var region = e.AddedItems[0] as Fenberia.Data.Models.CommonData;
            if (region == null)
            {
                return;
            }

            ViewModel.SelectedPlayServer = region;
        }

        #endregion
    }

    /// <summary>
    /// Each property returns a name identical to its own.
    /// </summary>
    public static class SocialLoginButtonVisualState
    {
        public static string Normal
        {
            get { return "Normal"; }
        }

        public static string Facebook
        {
            get { return "Facebook"; }
        }

        public static string Google
        {
            get { return "Google"; }
        }
        public static string All
        {
            get { return "All"; }
        }
    }
}
