using E_NET;
using IEdw;

namespace edLib.Services
{
    /// <summary>
    /// The document and view of the active tab. The main window sets both before it sends a
    /// document message; the panels read them when the message arrives.
    /// </summary>
    public static class DocumentContext
    {
        public static IEdw_Doc Doc { get; set; }
        public static E_NET_View View { get; set; }
    }

    /// <summary>
    /// Sent to each panel when a document is opened; the panels answer through its flags.
    /// </summary>
    public class SetDocumentMsg
    {
        public bool HasAttachments { get; set; }
        public bool HasAnnotations { get; set; }
        public bool HasMBVs { get; set; }
    }

    /// <summary>
    /// Sent to the panels that need the view as well as the document when a document is opened.
    /// </summary>
    public class SetDocumentAndViewMsg
    {
    }

    /// <summary>
    /// Sent to each panel when another tab becomes active; the panels answer through its flags.
    /// </summary>
    public class SwitchDataContextMsg
    {
        public bool HasAttachments { get; set; }
        public bool HasAnnotations { get; set; }
        public bool HasMBVs { get; set; }
    }

    public class RemoveEventHandlersMsg
    {
    }

    public class RemoveDocumentMsg
    {
    }

    public class UnregisterMsg
    {
    }

    public class SwitchConfigMsg
    {
        public bool HasMBVs { get; set; }
    }

    public class SetConfigMsg
    {
        public string ConfigToShow { get; set; }
    }

    public class SetDisplayStateMsg
    {
        public string DisplayStateToShow { get; set; }
    }

    public class CollapseMBVsMsg
    {
        public IEdw_Doc Doc { get; set; }
    }

    public class ResetAnnotationsMsg
    {
    }

    public class ResetAnnotationsOnConfigSwitchMsg
    {
    }

    public class _3DViewDragEndMsg
    {
    }

    public class _3DViewHas3DViewDataInActiveConfigMsg
    {
        public IEdw_Doc Doc { get; set; }
        public bool Has3dViews { get; set; }
    }

    /// <summary>
    /// Messages that carry nothing, shared by every sender.
    /// </summary>
    public static class eDrawingsMessage
    {
        public static readonly _3DViewDragEndMsg _3DViewDragEndMsg = new _3DViewDragEndMsg();
        public static readonly ResetAnnotationsMsg ResetAnnotationsMsg = new ResetAnnotationsMsg();
    }
}
