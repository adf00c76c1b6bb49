using System.Windows;
using System.Windows.Controls;
using edLib.Services;
using IEdw;

namespace edLib
{
    /// <summary>
    /// The explodes of the active document's active configuration, and a slider for how far the
    /// model is exploded.
    /// </summary>
    public partial class Explodes : UserControl
    {
        private IEdw_Doc theDoc;
        // Set while the slider is moved to the document's ratio, so that is not sent back.
        private bool mUpdatingSlider;

        public Explodes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the list for the active document, for a new document, tab or configuration.
        /// Returns whether the document has explodes.
        /// </summary>
        public bool SwitchConfig()
        {
            theDoc = DocumentContext.Doc;
            ExplodeData explodeData = null;
            if (theDoc != null)
            {
                explodeData = new ExplodeData(theDoc, this, slider.Maximum);
                // On a tab switch the engine still shows the explode that was applied there.
                string activeExplode = theDoc.GetExplodeMgr().ActiveExplode;
                foreach (ExplodeNode node in explodeData.RootNodes)
                {
                    if (node.ExplodeName == activeExplode)
                        node.Active = true;
                }
            }
            List_Explodes.DataContext = explodeData;

            mUpdatingSlider = true;
            slider.Value = explodeData?.CurrentSliderValue ?? 0;
            mUpdatingSlider = false;

            return explodeData != null && explodeData.DataItemsCount > 0;
        }

        /// <summary>
        /// Applies the picked explode, or collapses the model when the picked one is already
        /// applied. The selection is cleared so that the same explode can be picked again.
        /// </summary>
        private void List_Explodes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (theDoc == null || !(List_Explodes.SelectedItem is ExplodeNode picked))
                return;

            bool collapse = picked.Active;
            theDoc.GetExplodeMgr().ShowExplode(collapse ? null : picked.ExplodeName);

            // The picked node is set last: ExplodeNode.IsAnyNodeActive keeps the last value set.
            foreach (ExplodeNode node in ((ExplodeData)List_Explodes.DataContext).RootNodes)
            {
                if (node != picked)
                    node.Active = false;
            }
            picked.Active = !collapse;

            List_Explodes.SelectedIndex = -1;
        }

        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (theDoc == null || mUpdatingSlider)
                return;

            theDoc.GetExplodeMgr().SliderRatio = e.NewValue / slider.Maximum;
        }
    }
}
