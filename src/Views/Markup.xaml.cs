/*
 * Builds the markup view model for this control and makes it the binding source.
 */
using System.Windows.Controls;
using edLib.ViewModels;

namespace edLib.Views;

public partial class Markup : UserControl
{
    public MarkupVM MarkupVM { get; }

    public Markup()
    {
        InitializeComponent();
        MarkupVM = new MarkupVM(this);
        this.DataContext = MarkupVM;
    }
}
