/*
 * Holds the bound state of the model break views panel: the list data, its selected index and
 * item, a mouse-up command and the panel's visibility. The service gets this instance at
 * construction and works through these properties. Each setter raises a change only when the value
 * differs.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using edLib.Models;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    public class ModelBreakViewsVM : ObservableObject
    {
        private MBVData mList_MBVs;
        /// <summary>
        /// -1 means nothing selected, the usual WPF selector value for no selection.
        /// </summary>
        private int mList_MBVs_SelectedIndex = -1;
        private MBVNode mList_MBVs_SelectedItem;
        private RelayCommand mList_MBVs_MouseLeftButtonUp;
        /// <summary>
        /// Starts Collapsed; the view's IsVisibleChanged handler keeps it in step, writing only
        /// Visible or Collapsed, never Hidden.
        /// </summary>
        private Visibility mModelBreakViews_Visibility = Visibility.Collapsed;

        public ModelBreakViewsVM(ModelBreakViews view)
        {
            ModelBreakViewsSVC = new ModelBreakViewsSVC(this, view);
        }

        public ModelBreakViewsSVC ModelBreakViewsSVC { get; }

        public MBVData List_MBVs
        {
            get { return mList_MBVs; }
            set { Set(() => List_MBVs, ref mList_MBVs, value); }
        }

        public int List_MBVs_SelectedIndex
        {
            get { return mList_MBVs_SelectedIndex; }
            set { Set(() => List_MBVs_SelectedIndex, ref mList_MBVs_SelectedIndex, value); }
        }

        public MBVNode List_MBVs_SelectedItem
        {
            get { return mList_MBVs_SelectedItem; }
            set { Set(() => List_MBVs_SelectedItem, ref mList_MBVs_SelectedItem, value); }
        }

        public RelayCommand List_MBVs_MouseLeftButtonUp
        {
            get { return mList_MBVs_MouseLeftButtonUp; }
            set { Set(() => List_MBVs_MouseLeftButtonUp, ref mList_MBVs_MouseLeftButtonUp, value); }
        }

        /// <summary>
        /// Whether the panel is on screen; while it is not, the service only records break changes
        /// made in the viewer.
        /// </summary>
        public Visibility ModelBreakViews_Visibility
        {
            get { return mModelBreakViews_Visibility; }
            set { Set(() => ModelBreakViews_Visibility, ref mModelBreakViews_Visibility, value); }
        }
    }
}
