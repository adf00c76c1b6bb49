using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using edLib.Models;
using edLib.Services;
using IEdw;

namespace edLib
{
    /// <summary>
    /// The simulation studies of the active document, with their fixtures, forces and pressures.
    /// </summary>
    public partial class Studies : UserControl
    {
        public Studies()
        {
            InitializeComponent();
            Messenger.Default.Register<SetDocumentMsg>(this, this, message => ShowStudies(DocumentContext.Doc));
            Messenger.Default.Register<SwitchDataContextMsg>(this, this, message => ShowStudies(DocumentContext.Doc));
            Messenger.Default.Register<UnregisterMsg>(this, this, message => Messenger.Default.Unregister(this));
        }

        private void ShowStudies(IEdw_Doc doc)
        {
            // Each data class tells whether its list is shown; with no document none is.
            Visibility fixtures = Visibility.Collapsed, forces = Visibility.Collapsed, pressures = Visibility.Collapsed;
            Tree_Studies.DataContext = doc == null ? null : new StudyData(doc);
            List_Fixtures.DataContext = doc == null ? null : new FixtureData(doc, ref fixtures);
            List_Forces.DataContext = doc == null ? null : new ForceData(doc, ref forces);
            List_Pressures.DataContext = doc == null ? null : new PressureData(doc, ref pressures);
            List_Fixtures.Visibility = fixtures;
            List_Forces.Visibility = forces;
            List_Pressures.Visibility = pressures;
        }
    }
}
