using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using edLib.Services;
using IEdw;

namespace edLib
{
    /// <summary>
    /// The tables and weld beads of the active document.
    /// </summary>
    public partial class Components : UserControl
    {
        public Components()
        {
            InitializeComponent();
            Messenger.Default.Register<SetDocumentMsg>(this, this, message => ShowComponents(DocumentContext.Doc));
            Messenger.Default.Register<SwitchDataContextMsg>(this, this, message => ShowComponents(DocumentContext.Doc));
            Messenger.Default.Register<UnregisterMsg>(this, this, message => Messenger.Default.Unregister(this));
        }

        private void ShowComponents(IEdw_Doc doc)
        {
            Tree_Tables.DataContext = doc == null ? null : new TableData(doc, this);
            Tree_Welds.DataContext = doc == null ? null : new WeldBeadData(doc, this);
        }
    }
}
