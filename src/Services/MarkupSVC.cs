using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using edLib.ViewModels;
using edLib.Views;
using IEdw;

namespace edLib.Services
{
    /// <summary>
    /// Follows the active document for the markup panel. The measure service keeps the markup
    /// units in step with its own while both panels show the same document, and a pick in the
    /// markup panel sets the measure panel's unit; when the document changes, the markup units
    /// take the measure panel's for it.
    /// </summary>
    public class MarkupSVC
    {
        public IEdw_Doc theDoc;
        private readonly Markup mMarkupView;

        public MarkupSVC(Markup markupView)
        {
            mMarkupView = markupView;
            // The measure panel sets its units on SetDocumentAndViewMsg, which comes after
            // SetDocumentMsg, and before this panel on a switch.
            Messenger.Default.Register<SetDocumentAndViewMsg>(this, markupView, message => FollowDocument());
            Messenger.Default.Register<SwitchDataContextMsg>(this, markupView, message => FollowDocument());
            Messenger.Default.Register<UnregisterMsg>(this, markupView, message => Messenger.Default.Unregister(this));
            markupView.markupUnits.SelectionChanged += MarkupUnits_SelectionChanged;
            markupView.markupAngularUnits.SelectionChanged += MarkupAngularUnits_SelectionChanged;
        }

        private MeasureVM MeasureVM => ((BaseWindow)Window.GetWindow(mMarkupView)).BtbControl.measure.MeasureVM;

        // The measure service applies the unit to the document's view.
        private void MarkupUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (theDoc != null && MeasureVM.MeasureSVC.theDoc == theDoc && mMarkupView.markupUnits.SelectedIndex != -1)
                MeasureVM.Linearunits_SelectedIndex = mMarkupView.markupUnits.SelectedIndex;
        }

        private void MarkupAngularUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (theDoc != null && MeasureVM.MeasureSVC.theDoc == theDoc && mMarkupView.markupAngularUnits.SelectedIndex != -1)
                MeasureVM.Angularunits_SelectedIndex = mMarkupView.markupAngularUnits.SelectedIndex;
        }

        private void FollowDocument()
        {
            theDoc = DocumentContext.Doc;
            var measureVM = MeasureVM;
            mMarkupView.markupUnits.SelectedIndex = measureVM.Linearunits_SelectedIndex;
            mMarkupView.markupAngularUnits.SelectedIndex = measureVM.Angularunits_SelectedIndex;
        }
    }
}
