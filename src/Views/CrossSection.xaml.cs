using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Microsoft.Win32;
using edLib.ViewModels;

namespace edLib.Views
{
    /// <summary>
    /// Interaction logic for CrossSection.xaml
    /// </summary>
    public partial class CrossSection : UserControl
    {
        public CrossSectionVM CrossSectionVM { get; private set; }
        private edLib.Models.SectionState xsecState;
        public CrossSection()
        {
            // Named elements must exist before CrossSectionVM takes this control.
            InitializeComponent();
            CrossSectionVM = new CrossSectionVM(this);
            this.DataContext = CrossSectionVM;
        }

        /// <summary>
        /// Wired from the XAML visibility event; left empty, so visibility changes do nothing here.
        /// </summary>
        private void Grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
