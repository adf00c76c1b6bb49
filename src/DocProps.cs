/*
 * Holds what the main window knows of its active document as bindable properties. The main window
 * writes them when a tab is added, switched or closed, and the toolbar binds to them as its data
 * context. Each setter goes through ObservableObject.Set, which raises PropertyChanged only when
 * the value really changes, and the main window rebuilds its title on every such change.
 */
using GalaSoft.MvvmLight;

namespace edLib
{
    /// <summary>
    /// What the main window knows of its active document; the toolbar's toggles follow it.
    /// </summary>
    public class DocProps : ObservableObject
    {
        #region Fields

        private bool mIsRenderSystem;
        private bool mIsDrawing;
        /// <summary>
        /// These start empty rather than null, so the title (filename plus fileext) is an empty
        /// string before any document opens. ShowFileName("") sets them back to empty when the last
        /// tab closes.
        /// </summary>
        private string mFileName = "";
        private string mFileExt = "";
        private bool mHas3DViews;
        private bool mHasAnnotations;
        private bool mHasMBVs;
        private bool mHasExplodes;
        private bool mHasShowAll3dViews;
        private bool mHasNoSection;
        private bool mIsMBVSelected;
        private bool mMeasureEnabled;

        #endregion

        #region Public  Fields

        public bool is_rendersystem
        {
            get { return mIsRenderSystem; }
            // This is read once from the "Render system" option when the window is built.
            set { Set(() => is_rendersystem, ref mIsRenderSystem, value); }
        }

        public bool is_drawing
        {
            get { return mIsDrawing; }
            // This is true for any document that is neither a part nor an assembly.
            set { Set(() => is_drawing, ref mIsDrawing, value); }
        }

        public string filename
        {
            get { return mFileName; }
            set { Set(() => filename, ref mFileName, value); }
        }

        public string fileext
        {
            get { return mFileExt; }
            set { Set(() => fileext, ref mFileExt, value); }
        }

        public bool Has3DViews
        {
            get { return mHas3DViews; }
            set { Set(() => Has3DViews, ref mHas3DViews, value); }
        }

        public bool HasAnnotations
        {
            get { return mHasAnnotations; }
            set { Set(() => HasAnnotations, ref mHasAnnotations, value); }
        }

        public bool HasMBVs
        {
            get { return mHasMBVs; }
            set { Set(() => HasMBVs, ref mHasMBVs, value); }
        }

        public bool HasExplodes
        {
            get { return mHasExplodes; }
            set { Set(() => HasExplodes, ref mHasExplodes, value); }
        }

        public bool HasShowAll3dViews
        {
            get { return mHasShowAll3dViews; }
            set { Set(() => HasShowAll3dViews, ref mHasShowAll3dViews, value); }
        }

        public bool HasNoSection
        {
            get { return mHasNoSection; }
            set { Set(() => HasNoSection, ref mHasNoSection, value); }
        }

        public bool IsMBVSelected
        {
            get { return mIsMBVSelected; }
            // This is cleared for each newly added document. While it is true, the section toggle,
            // the named views list and measuring are all turned off.
            set { Set(() => IsMBVSelected, ref mIsMBVSelected, value); }
        }

        public bool measure_enabled
        {
            get { return mMeasureEnabled; }
            set { Set(() => measure_enabled, ref mMeasureEnabled, value); }
        }

        #endregion
    }
}
