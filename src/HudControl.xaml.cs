using System.Windows;
using System.Windows.Controls;
using edLib.Models;

namespace edLib
{
    /// <summary>
    /// The bar over the view: the standard orientations and the named views. The orientations are
    /// the first seven entries of the document's 3D views list.
    /// </summary>
    public partial class HudControl : UserControl
    {
        public HudControl()
        {
            InitializeComponent();
        }

        public void ClearVOgroupradioBtns()
        {
            foreach (RadioButton radioButton in VOgroup.Children)
                radioButton.IsChecked = false;
        }

        /// <summary>
        /// Shows the standard orientation; a named view that was applied is no longer the one
        /// shown, so its selection is cleared.
        /// </summary>
        private void StandardView_Click(object sender, RoutedEventArgs e)
        {
            var window = (BaseWindow)Window.GetWindow(this);
            if (window.Doc == null)
                return;
            window.Doc.Get3DViewsMgr().Set3dView(int.Parse((string)((RadioButton)sender).Tag));
            if (window.IsViewPanelInUse)
            {
                if (namedviews.NamedViewsList.SelectedItem is NamedViewNode namedView)
                    namedView.Active = false;
                namedviews.NamedViewsList.SelectedIndex = -1;
                window.IsViewPanelInUse = false;
            }
        }
    }
}
