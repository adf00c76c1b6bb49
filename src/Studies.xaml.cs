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
            IEdw_StudyMgr studyMgr = doc?.GetStudyMgr();
            Tree_Studies.DataContext = doc == null ? null : new StudyData(doc);
            // The data classes take a visibility by value, so each list's is set here.
            List_Fixtures.DataContext = doc == null ? null : new FixtureData(doc, Visibility.Collapsed);
            List_Forces.DataContext = doc == null ? null : new ForceData(doc, Visibility.Collapsed);
            List_Pressures.DataContext = doc == null ? null : new PressureData(doc, Visibility.Collapsed);
            List_Fixtures.Visibility = studyMgr != null && studyMgr.HasFixtures ? Visibility.Visible : Visibility.Collapsed;
            List_Forces.Visibility = studyMgr != null && studyMgr.HasForces ? Visibility.Visible : Visibility.Collapsed;
            List_Pressures.Visibility = studyMgr != null && studyMgr.HasPressures ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
