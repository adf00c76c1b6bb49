/*
 * Holds the measurement pick filters for points, edges, faces and holes, each with a selected flag
 * and an allowed flag, plus enableCylMsrTypeCB. Every setter stores the value and raises
 * PropertyChanged with the property's own name, so bound WPF controls refresh. No setter compares
 * with the old value, so assigning the same value still raises the event. MeasureFilter gives the
 * integer codes 0 to 3 for the four kinds, and MeasureState does not refer to them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace edLib
{
    /// <summary>
    /// The codes run 0 to 3 in the order point, edge, face, hole; MeasureState's boolean flags are
    /// separate fields, not indexed by these values.
    /// </summary>
    public class MeasureFilter
    {
        public const int Point = 0;
        public const int Edge = 1;
        public const int Face = 2;
        public const int Hole = 3;
    };

    public class MeasureState : INotifyPropertyChanged
    {
        /// <summary>
        /// Each kind has a pair of flags, selected and allowed; the class does not tie them
        /// together, so filter_face can be true while filter_face_allowed is false.
        /// </summary>
        private bool _filter_face;
        private bool _filter_face_allowed;
        private bool _filter_point;
        private bool _filter_point_allowed;
        private bool _filter_edge;
        private bool _filter_edge_allowed;
        private bool _filter_hole;
        private bool _filter_hole_allowed;
        private bool _enableCylMsrTypeCB;

        public bool filter_face
        {
            get { return _filter_face; }
            set
            {
                _filter_face = value;
                OnPropertyChanged("filter_face");
            }
        }
        public bool filter_face_allowed
        {
            get { return _filter_face_allowed; }
            set
            {
                _filter_face_allowed = value;
                OnPropertyChanged("filter_face_allowed");
            }
        }
        public bool filter_point
        {
            get { return _filter_point; }
            set
            {
                _filter_point = value;
                OnPropertyChanged("filter_point");
            }
        }
        public bool filter_point_allowed
        {
            get { return _filter_point_allowed; }
            set
            {
                _filter_point_allowed = value;
                OnPropertyChanged("filter_point_allowed");
            }
        }
        public bool filter_edge
        {
            get { return _filter_edge; }
            set
            {
                _filter_edge = value;
                OnPropertyChanged("filter_edge");
            }
        }
        public bool filter_edge_allowed
        {
            get { return _filter_edge_allowed; }
            set
            {
                _filter_edge_allowed = value;
                OnPropertyChanged("filter_edge_allowed");
            }
        }
        public bool filter_hole
        {
            get { return _filter_hole; }
            set
            {
                _filter_hole = value;
                OnPropertyChanged("filter_hole");
            }
        }
        public bool filter_hole_allowed
        {
            get { return _filter_hole_allowed; }
            set
            {
                _filter_hole_allowed = value;
                OnPropertyChanged("filter_hole_allowed");
            }
        }
        public bool enableCylMsrTypeCB
        {
            get { return _enableCylMsrTypeCB; }
            set
            {
                _enableCylMsrTypeCB = value;
                OnPropertyChanged("enableCylMsrTypeCB");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers nothing is raised; the name passed must match the property name
        /// exactly, or bindings on that property will not refresh.
        /// </summary>
        public void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }
}
