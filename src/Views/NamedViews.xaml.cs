/*
 * Creates its view model and keeps it only as the DataContext.
 */
using System.Windows.Controls;
using edLib.ViewModels;

namespace edLib.Views;

public partial class NamedViews : UserControl
{
    public NamedViews()
    {
        InitializeComponent();
        this.DataContext = new NamedViewsVM(this);
    }
}
