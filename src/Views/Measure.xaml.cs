/*
 * Builds the measure view model, passing itself, and makes it the binding source.
 */
using System.Windows.Controls;
using edLib.ViewModels;

namespace edLib.Views;

public partial class Measure : UserControl
{
    public MeasureVM MeasureVM { get; }

    public Measure()
    {
        InitializeComponent();
        MeasureVM = new MeasureVM(this);
        this.DataContext = MeasureVM;
    }
}
