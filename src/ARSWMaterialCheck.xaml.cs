/*
 * Shows a modal folder-picking dialog over the application's main window and returns the chosen
 * path in the public FolderName field. The path can come from the browse dialog or from the
 * hyperlink, which puts in a fixed folder. The caller reads FolderName after ShowDialog returns,
 * using DialogResult true for accept and false for later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Diagnostics;
using System.Windows.Navigation;

namespace edLib
{
    /// <summary>
    /// Interaction logic for ARSWMaterialCheck.xaml
    /// </summary>
    public partial class ARSWMaterialCheck : Window
    {

        /// <summary>
        /// Starts empty, so a caller that reads it after OK with no browse or link click gets an
        /// empty string.
        /// </summary>
        public string FolderName = "";
        public ARSWMaterialCheck()
        {
            InitializeComponent();
            // CenterOwner only has an owner to centre on once Owner is set on the next line,
            // before the window is shown.
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            Owner = System.Windows.Application.Current.MainWindow;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FolderName = folderDialog.SelectedPath;
                PathTextBox.Text = FolderName;
                // A browsed folder closes the dialog with true; a cancelled browse leaves it open.
                this.DialogResult = true;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes with true without checking FolderName, which may still be empty.
            this.DialogResult = true;
        }
        private void LaterButton_Click(object sender, RoutedEventArgs e)
        {

            this.DialogResult = false;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with its default handler, then overwrites the path field with a fixed
            // folder while the dialog stays open.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)); e.Handled = true;
            FolderName = @"C:\swdist\SWMaterials_2018";
            PathTextBox.Text = FolderName;
        }
    }
}
