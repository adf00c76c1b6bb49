/*
 * Exposes two elements named in this WPF user control's markup, a grid and a tab control, through
 * read-only properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace edLib
{
    /// <summary>
    /// Interaction logic for TabCtrlControl.xaml
    /// </summary>
    public partial class TabCtrlControl : System.Windows.Controls.UserControl
    {
        public Grid TabControlGrid
        {
            get { return this.TabControl_Grid; }
        }

        public TabCtrlControl()
        {
            // Loads the markup and assigns the named fields that the properties return.
            this.InitializeComponent();
        }

        public eTabControl MainTabControl
        {
            get
            {
                return this.mainTabControl;
            }
        }
    }
}
