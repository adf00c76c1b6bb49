/*
 * Holds the bound state of the 3D views panel: the Show All toggle's checked and enabled flags,
 * the views data, the selected index and item, and two commands. The service is built last, in the
 * constructor, with this instance and the view, and drives the panel by setting these properties.
 * Each setter goes through Set, so bindings hear of a value only when it changes.
 */
using GalaSoft.MvvmLight;
using edLib.Models;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    /// <summary>
    /// The 3D views panel: the list of the document's 3D views and the Show All toggle.
    /// </summary>
    public class _3DViewsVM : ObservableObject
    {
        #region Fields

        private bool mtShowAll_IsChecked;
        private bool mtShowAll_IsEnabled;
        private _3DViewsData m_3DViewsData;
        /// <summary>
        /// -1 means no view is selected until the list or the service sets one.
        /// </summary>
        private int mList_3DViews_SelectedIndex = -1;
        private _3DViewsNode mList_3DViews_SelectedItem;
        private RelayCommand mtShowAll_Clicked;
        private RelayCommand mList_3DViews_SelectionChanged;

        #endregion

        #region Public  Fields

        public _3DViewsSVC _3DViewsSVC { get; }

        public bool tShowAll_IsChecked
        {
            get { return mtShowAll_IsChecked; }
            set { Set(() => tShowAll_IsChecked, ref mtShowAll_IsChecked, value); }
        }

        public bool tShowAll_IsEnabled
        {
            get { return mtShowAll_IsEnabled; }
            set { Set(() => tShowAll_IsEnabled, ref mtShowAll_IsEnabled, value); }
        }

        public _3DViewsData _3DViewsData
        {
            get { return m_3DViewsData; }
            set { Set(() => _3DViewsData, ref m_3DViewsData, value); }
        }

        public int List_3DViews_SelectedIndex
        {
            get { return mList_3DViews_SelectedIndex; }
            set { Set(() => List_3DViews_SelectedIndex, ref mList_3DViews_SelectedIndex, value); }
        }

        public _3DViewsNode List_3DViews_SelectedItem
        {
            get { return mList_3DViews_SelectedItem; }
            set { Set(() => List_3DViews_SelectedItem, ref mList_3DViews_SelectedItem, value); }
        }

        public RelayCommand tShowAll_Clicked
        {
            get { return mtShowAll_Clicked; }
            set { Set(() => tShowAll_Clicked, ref mtShowAll_Clicked, value); }
        }

        public RelayCommand List_3DViews_SelectionChanged
        {
            get { return mList_3DViews_SelectionChanged; }
            set { Set(() => List_3DViews_SelectionChanged, ref mList_3DViews_SelectionChanged, value); }
        }

        #endregion

        #region Constructors

        public _3DViewsVM(_3DViews view)
        {
            // Runs after the field initializers, so the service sees the -1 index and a false Show
            // All state, but _3DViewsSVC itself stays null until the service's constructor
            // returns.
            _3DViewsSVC = new _3DViewsSVC(this, view);
        }

        #endregion
    }
}
