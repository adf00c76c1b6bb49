/*
 * Creates the view model with a reference back to this control and sets it as the data context for
 * bindings.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Microsoft.Win32;
using edLib.ViewModels;

namespace edLib.Views;

public partial class _3DViews : UserControl
{
    public _3DViewsVM _3DViewsVM;
    public _3DViews()
    {
        InitializeComponent();
        _3DViewsVM = new _3DViewsVM(this);
        this.DataContext = _3DViewsVM;
    }
}
