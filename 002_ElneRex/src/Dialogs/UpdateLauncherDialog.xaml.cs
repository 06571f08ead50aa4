/*
 * Shows a timed progress animation and then closes itself. Maximun, set directly or through
 * UpdatesNeeded, goes into the progress bar and into a plain field. On load, a BackgroundWorker
 * steps through that range and reports each step. Each report updates the bar and a percentage
 * text inside the bar's template, and the window closes when the worker finishes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElneRex.Dialogs
{
    /// <summary>
    /// Interaction logic for UpdateLauncherDialog.xaml
    /// </summary>
    public partial class UpdateLauncherDialog : Window
    {
        private TextBlock _progressTextBlock;
        /// <summary>
        /// A copy of Maximun that the worker thread can read, because GetValue may only be called
        /// on the window's dispatcher thread.
        /// </summary>
        private double _maximun;

        public UpdateLauncherDialog()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty MaximunProperty = DependencyProperty.Register(
            "Maximun",
            typeof(double),
            typeof(UpdateLauncherDialog),
            new PropertyMetadata(0d, new PropertyChangedCallback(OnMaximumPropertyChanged)));

        public double Maximun
        {
            get { return (double) GetValue(MaximunProperty); }
            set { SetValue(MaximunProperty, value); }
        }

        /// <summary>
        /// True shows the update's progress up to 100 %; false leaves no progress to show, so the
        /// dialog closes as soon as it loads.
        /// </summary>
        public bool UpdatesNeeded
        {
            get { return Maximun > 0; }
            set { Maximun = value ? 100 : 0; }
        }

        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = (d as UpdateLauncherDialog);
            if (dialog == null) return;

            dialog.OnMaximumChanged((double) e.NewValue);
        }

        private void OnMaximumChanged(double d)
        {
            progressBar.Maximum = d;
            _maximun = d;
        }

        private void Window_Loaded(object sender,
            RoutedEventArgs e)
        {
            // The bar stays indeterminate until the first progress report arrives.
            progressBar.IsIndeterminate = true;
            progressBar.Visibility = Visibility.Visible;
            var bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;
            bw.ProgressChanged += bw_ProgressChanged;
            bw.DoWork += bw_DoWork;
            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the UI thread that
            // started it, so those handlers can touch controls.
            bw.RunWorkerAsync();
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            var bw = (BackgroundWorker) sender;
            // With a maximum of 100, this reports 0, 8, …, 96, which is 13 steps taking about 2.6
            // seconds. With 0, nothing is reported and the worker completes at once.
            for (var i = 0; i < _maximun; i += 8)
            {
                bw.ReportProgress(i);
                System.Threading.Thread.Sleep(200);
            }
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar.IsIndeterminate = false;
            progressBar.Value = e.ProgressPercentage;
            OnProgressUpdated(_progressTextBlock);
        }

        private void OnProgressUpdated(TextBlock textBlock)
        {
            if (textBlock == null)
            {
                // The lookup runs on every call that receives a null argument.
                textBlock = (TextBlock)progressBar.Template.FindName("ProgressText", progressBar);
                OnProgressUpdated(textBlock);
                return;
            }

            // For example, a value of 96 with a maximum of 100 gives "96%". A value of 0 formats
            // as an empty string under "#", so the text shows only "%".
            var progressValue = progressBar.Value / progressBar.Maximum * 100;
            textBlock.Text = $"{progressValue.ToString("#")}%";
        }


        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This also runs if DoWork throws, so the window closes in that case too.
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender,
            MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
