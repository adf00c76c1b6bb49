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
        /// Wired to gCrossSection's IsVisibleChanged: runs the view model's command with the grid,
        /// so the buttons show the section state again when the panel is shown. The event passes a
        /// DependencyPropertyChangedEventArgs, which an EventToCommand trigger cannot take.
        /// </summary>
        private void Grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CrossSectionVM.gCrossSection_IsVisibleChanged.Execute(sender);
        }
    }
}
