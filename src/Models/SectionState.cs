/*
 * Keeps the section toolbar's seven on/off flags as observable properties for binding; each setter
 * hands the new value to MvvmLight's Set, which raises PropertyChanged only on a real change.
 */
using GalaSoft.MvvmLight;

namespace edLib.Models
{
    /// <summary>
    /// The section toolbar's state: the plane's alignment, and whether it is flipped, shown and
    /// capped.
    /// </summary>
    public class SectionState : ObservableObject
    {
        #region Fields

        /// <summary>
        /// The four alignment flags are stored independently, so any rule that just one of them is
        /// true at a time has to come from the code that sets them.
        /// </summary>
        private bool mAlignYX;
        private bool mAlignYZ;
        private bool mAlignXZ;
        private bool mAlignFace;
        private bool mShowCap;
        private bool mShowPlane;
        private bool mFlipPlane;

        #endregion

        #region Public  Fields

        /// <summary>
        /// PropertyChanged reports these lower-case names exactly as written, so bindings and
        /// listeners must use align_yx and its siblings, not the field names.
        /// </summary>
        public bool align_yx
        {
            get { return mAlignYX; }
            set { Set(() => align_yx, ref mAlignYX, value); }
        }

        public bool align_yz
        {
            get { return mAlignYZ; }
            set { Set(() => align_yz, ref mAlignYZ, value); }
        }

        public bool align_xz
        {
            get { return mAlignXZ; }
            set { Set(() => align_xz, ref mAlignXZ, value); }
        }

        public bool align_face
        {
            get { return mAlignFace; }
            set { Set(() => align_face, ref mAlignFace, value); }
        }

        public bool show_cap
        {
            get { return mShowCap; }
            set { Set(() => show_cap, ref mShowCap, value); }
        }

        public bool show_plane
        {
            get { return mShowPlane; }
            set { Set(() => show_plane, ref mShowPlane, value); }
        }

        public bool flip_plane
        {
            get { return mFlipPlane; }
            set { Set(() => flip_plane, ref mFlipPlane, value); }
        }

        #endregion
    }
}
