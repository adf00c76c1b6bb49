/*
 * Holds one annotation view's data for binding. Each setter goes through MvvmLight's Set, which
 * stores the value and raises PropertyChanged only when the value differs, so assigning the same
 * value again notifies nobody.
 */
using GalaSoft.MvvmLight;

namespace edLib.Models
{
    /// <summary>
    /// One annotation view of the document; IsChecked tells whether its layer is shown.
    /// </summary>
    public class AnnotationNode : ObservableObject
    {
        #region Fields

        private string mName;
        private int mAnnotViewID;
        private bool mIsChecked;
        private string mCompPath;

        #endregion

        #region Public  Fields

        public string Name
        {
            get { return mName; }
            set { Set(() => Name, ref mName, value); }
        }

        public int AnnotViewID
        {
            get { return mAnnotViewID; }
            set { Set(() => AnnotViewID, ref mAnnotViewID, value); }
        }

        public bool IsChecked
        {
            get { return mIsChecked; }
            // The setter only stores and notifies; whatever shows or hides the layer has to listen
            // for the change.
            set { Set(() => IsChecked, ref mIsChecked, value); }
        }

        public string CompPath
        {
            get { return mCompPath; }
            set { Set(() => CompPath, ref mCompPath, value); }
        }

        #endregion
    }
}
