/*
 * A modal dialog for choosing a folder. The browse button opens the Windows Forms folder picker,
 * starting from the current path when that path exists, and stores the chosen path in
 * SelectedFolderPath, which notifies bindings. Download closes the dialog with result true, and
 * Later closes it with false.
 */
using System;
using System.ComponentModel;
using System.Windows;

using MessageBox = System.Windows.MessageBox;


namespace edLib
{
    public partial class eFolderBrowser : ModalDlgInterface, INotifyPropertyChanged
    {
        public String SelectedFolderPath
        {
            get
            {
                return this.mSelectedFolderPath;
            }
            set
            {
                this.mSelectedFolderPath = value;
                // The download button is enabled only here, once the path names an existing
                // directory; nothing in this class disables it again.
                if (System.IO.Directory.Exists(this.mSelectedFolderPath))
                    this.eFolderBrowserDownload.IsEnabled = true;
                OnPropertyChanged("SelectedFolderPath");
            }
        }
        String mSelectedFolderPath = "";

        public eFolderBrowser()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void FolderBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                // If the selected folder is valid, suggest it as a starting point.
                if (System.IO.Directory.Exists(SelectedFolderPath))
                    dlg.SelectedPath = SelectedFolderPath;
                // Cancelling the picker leaves the current path untouched.
                if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.SelectedFolderPath = dlg.SelectedPath;
                }
            }
        }

        private void EFolderBrowserDownload_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog with a result, so ShowDlg does not treat it
            // as closed through the window's close button.
            this.DialogResult = true;
        }

        private void EFolderBrowserLater_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void EFolderBrowserWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

    }
}
