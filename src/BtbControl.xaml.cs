using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace edLib
{
    /// <summary>
    /// The main window's toolbar: one instance of each panel and a toggle that shows it. Each
    /// panel's instance is the messenger token of its document messages.
    /// </summary>
    public partial class BtbControl : UserControl
    {
        public BtbControl()
        {
            InitializeComponent();
            // A panel that has nothing for the document hides with its toggle's being disabled.
            foreach (ToggleButton toggle in Toggles.Children)
                toggle.IsEnabledChanged += (sender, e) => { if (!(bool)e.NewValue) ((ToggleButton)sender).IsChecked = false; };
        }

        /// <summary>
        /// The panels that follow the active document through the document messages.
        /// </summary>
        public IEnumerable<object> Panels => new object[]
        {
            _3dviews, animations, annotations, attachments, crosssection, measure, markup,
            modelbreakviews, configs, components, studies, massproperties, fileproperties
        };

        /// <summary>
        /// The VR panels are offered only in render mode.
        /// </summary>
        public void SetRenderMode(bool isRenderSystem)
        {
            Visibility visibility = isRenderSystem ? Visibility.Visible : Visibility.Collapsed;
            tVRSettings.Visibility = visibility;
            tVRModelMgr.Visibility = visibility;
        }

        /// <summary>
        /// The VR settings go back to their defaults, for a newly opened document.
        /// </summary>
        public void ResetVR()
        {
            vrsettings.Reset();
        }

        private void tAnnotations_Checked(object sender, RoutedEventArgs e)
        {
            annotations.AddEventHandlers();
        }

        private void tAnnotations_Unchecked(object sender, RoutedEventArgs e)
        {
            annotations.RemoveEventHandlers();
        }
    }
}
