using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using edLib.ViewModels;

namespace edLib.Views;

public partial class Annotations : UserControl
{
    public AnnotationsVM AnnotationsVM { get; }
    public Annotations()
    {
        InitializeComponent();
        AnnotationsVM = new AnnotationsVM(this);
        this.DataContext = AnnotationsVM;
    }
    /// <summary>
    /// Subscribes the double-click guard; pair each call with RemoveEventHandlers so the handler is
    /// not attached twice.
    /// </summary>
    public void AddEventHandlers()
    {
        TopAnnotViews.PreviewMouseDoubleClick += annotViews_PreviewMouseDoubleClick;
    }

    public void RemoveEventHandlers()
    {
        TopAnnotViews.PreviewMouseDoubleClick -= annotViews_PreviewMouseDoubleClick;
    }

    /// <summary>
    /// Marks the double-click handled so it does not bubble to the window, which would leave model
    /// space or the sheet view.
    /// </summary>
    private void annotViews_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true; //disables event bubbling to window, so selecting an annotation view in Annotations panel will not exit model modelspace/sheetview.
    }
}
