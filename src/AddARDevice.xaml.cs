/*
 * Collects an IP address in a modal dialog over the main window, prefilled from a per-user
 * registry value, and exposes the typed text through IPaddr. Enter closes with true only when the
 * text passes both the framework's parser and a stricter four-part dotted check. Delete only
 * clears the box.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace edLib
{
    /// <summary>
    /// Interaction logic for AddARDevice.xaml
    /// </summary>
    public partial class AddARDevice : Window
    {

        /// <summary>
        /// Reads the text box live, so the caller gets the text as it was when the dialog closed.
        /// </summary>
        public string IPaddr { get { return IPAddress.Text; } }

        public AddARDevice()
        {
            InitializeComponent();
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            Owner = System.Windows.Application.Current.MainWindow;

            using (Microsoft.Win32.RegistryKey mKey = (Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\eDrawings\\" + eModelUtilities.GetVersion() + "\\General")))
            {
                try
                {
                    // A missing subkey leaves mKey null, and a non-string value fails the cast;
                    // the empty catch keeps the box's default text in both cases.
                    string m_IPAddress = (string)mKey.GetValue("IPAddress");
                    if (!String.IsNullOrWhiteSpace(m_IPAddress))
                        IPAddress.Text = m_IPAddress;
                }
                catch (Exception) { }
                if (mKey != null)
                    mKey.Close();
            }

        }

        public bool ValidateIPv4(string ipString)
        {
            if (String.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            return splitValues.All(r => byte.TryParse(r, out tempForParsing));
        }

        private void EnterButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fully qualified because IPAddress alone names the text box in this class.
                System.Net.IPAddress ip;
                if (!System.Net.IPAddress.TryParse(IPAddress.Text, out ip))
                {
                    System.Windows.Forms.MessageBox.Show("IP Address is invalid", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            catch (Exception) //catch the exception from parsing and guard against an invalid address exception
            {
                System.Windows.Forms.MessageBox.Show("IP Address is invalid", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // TryParse also accepts IPv6 and short forms such as "10.1", which this four-part
            // check rejects.
            if (!ValidateIPv4(IPAddress.Text))
            {
                System.Windows.Forms.MessageBox.Show("IP Address is invalid", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            this.DialogResult = true;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            IPAddress.Text = "";
        }
    }
}
