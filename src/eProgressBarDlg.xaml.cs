/*
 * A modal progress dialog whose Cancel button closes it with result false, and which the user can
 * drag by pressing the left mouse button on it.
 */
using System.Windows;
using System.Windows.Controls;

using MessageBox = System.Windows.MessageBox;

namespace edLib
{
    /// <summary>
    /// Interaction logic for eProgressBarDlg.xaml
    /// </summary>
    public partial class eProgressBarDlg : ModalDlgInterface
    {
        public eProgressBarDlg()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void EProgressBarWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if(e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }
    }
}
