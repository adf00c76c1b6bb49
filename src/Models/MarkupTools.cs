/*
 * Holds the toggle state for two toolbars as bindable objects. MarkupTools covers the label,
 * shape, dimension, image and delete buttons, plus whether delete is enabled. ShapeTools covers
 * the line, rectangle, circle, arc and spline buttons. Each button pairs a RelayCommand slot with
 * an IsChecked flag. Neither class assigns the commands or links the flags, so setting one flag
 * leaves the others unchanged.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace edLib.Models
{
    public class MarkupTools : ObservableObject
    {
        private bool mrLabel_IsChecked;
        private bool mrShape_IsChecked;
        private bool mrDimension_IsChecked;
        private bool mrImage_IsChecked;
        private bool mrDelete_IsChecked;
        private bool mrDelete_IsEnabled;

        /// <summary>
        /// The command slots are plain auto-properties and raise no change notification, so a view
        /// that binds before a command is assigned keeps the earlier value.
        /// </summary>
        public RelayCommand rLabel_Clicked { get; set; }
        public RelayCommand rShape_Clicked { get; set; }
        public RelayCommand rDimension_Clicked { get; set; }
        public RelayCommand rImage_Clicked { get; set; }
        public RelayCommand rDelete_Clicked { get; set; }

        /// <summary>
        /// Each flag goes through MVVM Light's Set, which raises PropertyChanged only when the new
        /// value differs from the stored one; assigning true twice in a row notifies once.
        /// </summary>
        public bool rLabel_IsChecked
        {
            get { return mrLabel_IsChecked; }
            set { Set(() => rLabel_IsChecked, ref mrLabel_IsChecked, value); }
        }

        public bool rShape_IsChecked
        {
            get { return mrShape_IsChecked; }
            set { Set(() => rShape_IsChecked, ref mrShape_IsChecked, value); }
        }
        public bool rDimension_IsChecked
        {
            get { return mrDimension_IsChecked; }
            set { Set(() => rDimension_IsChecked, ref mrDimension_IsChecked, value); }
        }
        public bool rImage_IsChecked
        {
            get { return mrImage_IsChecked; }
            set { Set(() => rImage_IsChecked, ref mrImage_IsChecked, value); }
        }
        public bool rDelete_IsChecked
        {
            get { return mrDelete_IsChecked; }
            set { Set(() => rDelete_IsChecked, ref mrDelete_IsChecked, value); }
        }

        /// <summary>
        /// This flag is separate from rDelete_IsChecked. One says whether the delete button can be
        /// used, the other whether it is pressed, and neither setter changes the other.
        /// </summary>
        public bool rDelete_IsEnabled
        {
            get { return mrDelete_IsEnabled; }
            set { Set(() => rDelete_IsEnabled, ref mrDelete_IsEnabled, value); }
        }
    }

    public class ShapeTools : ObservableObject
    {
        private bool mrLine_IsChecked;
        private bool mrRectangle_IsChecked;
        private bool mrCircle_IsChecked;
        private bool mrArc_IsChecked;
        private bool mrSpline_IsChecked;


        /// <summary>
        /// As in MarkupTools, these command slots are filled from outside and give no notification
        /// when replaced.
        /// </summary>
        public RelayCommand rLine_Clicked { get; set; }
        public RelayCommand rRectangle_Clicked { get; set; }
        public RelayCommand rCircle_Clicked { get; set; }
        public RelayCommand rArc_Clicked { get; set; }
        public RelayCommand rSpline_Clicked { get; set; }


        public bool rLine_IsChecked
        {
            get { return mrLine_IsChecked; }
            set { Set(() => rLine_IsChecked, ref mrLine_IsChecked, value); }
        }
        public bool rRectangle_IsChecked
        {
            get { return mrRectangle_IsChecked; }
            set { Set(() => rRectangle_IsChecked, ref mrRectangle_IsChecked, value); }
        }
        public bool rCircle_IsChecked
        {
            get { return mrCircle_IsChecked; }
            set { Set(() => rCircle_IsChecked, ref mrCircle_IsChecked, value); }
        }
        public bool rArc_IsChecked
        {
            get { return mrArc_IsChecked; }
            set { Set(() => rArc_IsChecked, ref mrArc_IsChecked, value); }
        }
        public bool rSpline_IsChecked
        {
            get { return mrSpline_IsChecked; }
            set { Set(() => rSpline_IsChecked, ref mrSpline_IsChecked, value); }
        }


    }

}
