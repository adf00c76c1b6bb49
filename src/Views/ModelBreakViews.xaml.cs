/*
 * Builds the model break views view model and mirrors the control's visibility into it.
 */
using System.Windows;
using System.Windows.Controls;
using edLib.ViewModels;

namespace edLib.Views;

public partial class ModelBreakViews : UserControl
{
    public ModelBreakViewsVM ModelBreakViewsVM { get; }

    public ModelBreakViews()
    {
        InitializeComponent();
        ModelBreakViewsVM = new ModelBreakViewsVM(this);
        this.DataContext = ModelBreakViewsVM;
    }

    private void ModelBreakViews_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any state that is not visible maps to Collapsed, so the view model sees only two values.
        ModelBreakViewsVM.ModelBreakViews_Visibility = IsVisible ? Visibility.Visible : Visibility.Collapsed;
    }
}
