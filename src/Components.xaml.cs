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
            TableData tableData = doc == null ? null : new TableData(doc, this);
            WeldBeadData weldBeadData = doc == null ? null : new WeldBeadData(doc, this);
            Tree_Tables.DataContext = tableData;
            Tree_Welds.DataContext = weldBeadData;
            // A node without children shows no expander, so the roots are expanded here, which
            // loads their children. In render mode the weld data has no nodes.
            if (tableData != null)
                foreach (TableNode node in tableData.RootNodes)
                    node.IsExpanded = true;
            if (weldBeadData?.RootNodes != null)
                foreach (WeldBeadNode node in weldBeadData.RootNodes)
                    node.IsExpanded = true;
        }
    }
}
