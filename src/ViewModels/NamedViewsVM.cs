/*
 * Holds the named views list and a flag for whether it has entries, and exposes a selection
 * command; the service is built with this instance.
 */
using GalaSoft.MvvmLight;
using edLib.Models;
using edLib.Services;
using edLib.Views;

namespace edLib.ViewModels
{
    public class NamedViewsVM : ObservableObject
    {
        private NamedViewData mNamedViewData;
        private bool mHasNamedViews;
        private RelayCommand mNamedViewsList_SelectionChanged;

        public NamedViewsVM(NamedViews view)
        {
            NamedViewsSVC = new NamedViewsSVC(this, view);
        }

        public NamedViewsSVC NamedViewsSVC { get; }

        /// <summary>
        /// The service sets HasNamedViews itself only on a tab switch, so a new list sets it here.
        /// </summary>
        public NamedViewData NamedViewData
        {
            get { return mNamedViewData; }
            set
            {
                Set(() => NamedViewData, ref mNamedViewData, value);
                // Runs even when Set reports no change, so HasNamedViews is recomputed on every
                // assignment: null or a list with DataItemsCount 0 gives false, and a list with 3
                // items gives true.
                HasNamedViews = value != null && value.DataItemsCount > 0;
            }
        }

        public bool HasNamedViews
        {
            get { return mHasNamedViews; }
            set { Set(() => HasNamedViews, ref mHasNamedViews, value); }
        }

        public RelayCommand NamedViewsList_SelectionChanged
        {
            get { return mNamedViewsList_SelectionChanged; }
            set { Set(() => NamedViewsList_SelectionChanged, ref mNamedViewsList_SelectionChanged, value); }
        }
    }
}
