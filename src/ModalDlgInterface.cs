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
            // ShowDialog returns false, not null, when the dialog closes without DialogResult being
            // set, so Closing tells that case. In that case the first main window is closed too.
            bool closedWithoutResult = false;
            Closing += (sender, e) => closedWithoutResult = DialogResult == null;
            bool? retVal = ShowDialog();
            if (closedWithoutResult)
            {
                BaseWindow.mainWindowCollection[0].Close();// if the user closes via the X, we'll get to this case
            }
            return retVal;
        }
    }
}
