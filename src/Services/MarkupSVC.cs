using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using edLib.Views;
using IEdw;

namespace edLib.Services
{
    /// <summary>
    /// Follows the active document for the markup panel. The measure service keeps the markup
    /// units in step with its own while both panels show the same document; when the document
    /// changes, the markup units take the measure panel's for it.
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
        }

        private void FollowDocument()
        {
            theDoc = DocumentContext.Doc;
            var measureVM = ((BaseWindow)Window.GetWindow(mMarkupView)).BtbControl.measure.MeasureVM;
            mMarkupView.markupUnits.SelectedIndex = measureVM.Linearunits_SelectedIndex;
            mMarkupView.markupAngularUnits.SelectedIndex = measureVM.Angularunits_SelectedIndex;
        }
    }
}
