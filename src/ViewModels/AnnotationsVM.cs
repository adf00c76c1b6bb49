using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using edLib.Models;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    /// <summary>
    /// The annotations panel: the document's annotation views, each with the check that shows its
    /// layer.
    /// </summary>
    public class AnnotationsVM : ObservableObject
    {
        #region Fields

        private ObservableCollection<AnnotationNode> mAnnotationNodes;
        private AnnotationNode mTopAnnotViews_SelectedItem;
        private RelayCommand mTopAnnotViews_SelectionChanged;

        #endregion

        #region Public  Fields

        public ObservableCollection<AnnotationNode> AnnotationNodes
        {
            get { return mAnnotationNodes; }
            set { Set(() => AnnotationNodes, ref mAnnotationNodes, value); }
        }

        public AnnotationNode TopAnnotViews_SelectedItem
        {
            get { return mTopAnnotViews_SelectedItem; }
            set { Set(() => TopAnnotViews_SelectedItem, ref mTopAnnotViews_SelectedItem, value); }
        }

        public RelayCommand TopAnnotViews_SelectionChanged
        {
            get { return mTopAnnotViews_SelectionChanged; }
            set { Set(() => TopAnnotViews_SelectionChanged, ref mTopAnnotViews_SelectionChanged, value); }
        }

        #endregion

        #region Constructors

        public AnnotationsVM(Annotations view)
        {
            // The service is kept alive by the command it hands to this view model.
            new AnnotationsSVC(this, view);
        }

        #endregion
    }
}
