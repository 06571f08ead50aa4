/*
 * Lets the user pick a folder through a Windows Forms folder dialog. SelectedPath and ButtonText
 * are dependency properties, so XAML can bind or style them. The button handler seeds the dialog's
 * start folder from the text box's current text and writes the chosen folder back to SelectedPath
 * only when the user confirms.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;


namespace ElneRex.Controls
{
    /// <summary>
    /// Interaction logic for BrowsingControl.xaml
    /// </summary>
    public partial class BrowsingControl : UserControl
    {
        public BrowsingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty SelectedPathProperty =
            DependencyProperty.Register("SelectedPath", typeof(string), typeof(BrowsingControl));

        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(BrowsingControl));

        /// <summary>
        /// Bindings call GetValue and SetValue directly and skip this wrapper, so logic added to
        /// these accessors would not run for bound updates.
        /// </summary>
        public string SelectedPath
        {
            get { return (string)GetValue(BrowsingControl.SelectedPathProperty); }
            set { this.SetValue(BrowsingControl.SelectedPathProperty, value); }
        }
        public string ButtonText
        {
            get { return (string)GetValue(BrowsingControl.ButtonTextProperty); }
            set { this.SetValue(BrowsingControl.ButtonTextProperty, value); }
        }

        private void theButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

            // An existing folder is used as the start folder; otherwise its parent is used if that
            // exists. For example, a missing "C:\Data\new" starts the dialog at "C:\Data".
            if (!String.IsNullOrEmpty(pathTextBox.Text))
            {
                if (Directory.Exists(pathTextBox.Text))
                {
                    fbd.SelectedPath = pathTextBox.Text;
                }
                else {
                    DirectoryInfo d = null;
                    try
                    {
                        // GetParent returns null for a root such as "C:\", so the start folder
                        // stays at the default.
                        d = Directory.GetParent(pathTextBox.Text);
                    }
                    catch (ArgumentException)
                    {
                        // Text that is not a valid path leaves the dialog at its default start folder.
                    }
                    if (d != null)
                    {
                        if (d.Exists)
                        {
                            fbd.SelectedPath = d.FullName;
                        }
                    }
                }
            } 

            // Cancelling leaves SelectedPath unchanged.
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SelectedPath = fbd.SelectedPath;
            }

        }


    }
}
