// Stand-in for the PLM client library (the server cannot be had here): its dialog to save the document to the server.
using _3DExp;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace eDrawings3DExperience
{
    /// <summary>
    /// Raises OnSave [space, file name] or, as new, [space, file name, "new"], and OnCancel.
    /// </summary>
    public partial class SaveDialog : UserControl
    {
        private const string CurrentSpace = "Current Space";
        private bool mSaveAsNew;

        public event ThreeDExpEventHandler OnSave;
        public event ThreeDExpEventHandler OnCancel;

        public SaveDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the name part of the file; that is what a save sends back.
        /// </summary>
        public void SetFileName(string fileName)
        {
            tFileName.Text = Path.GetFileName(fileName);
        }

        public void SetCollaborativeSpaces(ref string[] spaces)
        {
            cSpace.Items.Clear();
            cSpace.Items.Add(CurrentSpace);
            foreach (string lSpace in spaces ?? new string[0])
            {
                cSpace.Items.Add(lSpace);
            }

            cSpace.SelectedIndex = 0;
        }

        public void SetSaveAsNew(bool saveAsNew)
        {
            mSaveAsNew = saveAsNew;
            tHeading.Text = saveAsNew ? "Save to the server as a new document" : "Save to the server";
        }

        public void EnableSaveButton(bool enabled)
        {
            bSave.IsEnabled = enabled;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string lSpace = cSpace.SelectedItem as string ?? "";
            ThreeDExpEventArgs lArgs = mSaveAsNew
                ? new ThreeDExpEventArgs(id.eSaveEvent, lSpace, tFileName.Text, "new")
                : new ThreeDExpEventArgs(id.eSaveEvent, lSpace, tFileName.Text);
            OnSave?.Invoke(this, lArgs);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OnCancel?.Invoke(this, new ThreeDExpEventArgs(id.eAppCloseEvent));
        }
    }
}
