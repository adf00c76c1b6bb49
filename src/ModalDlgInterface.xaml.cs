using System.Windows;

namespace edLib
{
    public class ModalDlgInterface : Window
    {
        // Default constructor is never to be used, but is provided to avoid XAML malfunction
        public ModalDlgInterface()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public ModalDlgInterface(Window owner)
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (owner != null)
            {
                this.Owner = owner;
            }
            else
            {
                // Without an owner, the first main window is used, so CenterOwner has a window to
                // center on.
                this.Owner = BaseWindow.mainWindowCollection[0];
            }
        }

        public bool? ShowDlg()
        {
            bool? retVal = ShowDialog();
            // Null means the dialog closed without DialogResult being set. In that case the first
            // main window is closed too.
            if (retVal == null)
            {
                BaseWindow.mainWindowCollection[0].Close();// if the user closes via the X, we'll get to this case
            }
            return retVal;
        }
    }
}
