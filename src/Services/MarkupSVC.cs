using GalaSoft.MvvmLight.Messaging;
using edLib.Views;
using IEdw;

namespace edLib.Services
{
    /// <summary>
    /// Follows the active document for the markup panel. The measure service keeps the markup
    /// units in step with its own while both panels show the same document.
    /// </summary>
    public class MarkupSVC
    {
        public IEdw_Doc theDoc;

        public MarkupSVC(Markup markupView)
        {
            Messenger.Default.Register<SetDocumentMsg>(this, markupView, message => theDoc = DocumentContext.Doc);
            Messenger.Default.Register<SwitchDataContextMsg>(this, markupView, message => theDoc = DocumentContext.Doc);
            Messenger.Default.Register<UnregisterMsg>(this, markupView, message => Messenger.Default.Unregister(this));
        }
    }
}
