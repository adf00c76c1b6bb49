/*
 * Creates the view model with a reference back to this control and sets it as the data context
 * that bindings read.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using edLib.ViewModels;

namespace edLib.Views;

public partial class FileProperties : UserControl
{
    public FilePropertiesVM FilePropertiesVM;
    public FileProperties()
    {
        InitializeComponent();
        FilePropertiesVM = new FilePropertiesVM(this);
        this.DataContext = FilePropertiesVM;
    }
}
