// Stand-in for the viewer engine (a CAD renderer that cannot be had here): the attachment, section and measure tools of a document and its view; they record what they are told.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using IEdw;

namespace E_NET
{
    /// <summary>
    /// The files attached to a document, by index, as they were when this object was made.
    /// </summary>
    public class E_NET_Attachment_Doc
    {
        private readonly List<IEdw_Attachment> mAttachments;

        public E_NET_Attachment_Doc(IEdw_Doc doc, E_NET_View view)
        {
            mAttachments = new List<IEdw_Attachment>(doc.Attachments);
        }

        /// <summary>
        /// Called with the attachment's index and 0 on success, 1 on failure.
        /// </summary>
        public delegate void ExtractionCompleted(uint index, int result);

        public event ExtractionCompleted OnExtractionCompleted;

        public uint Count
        {
            get { return (uint)mAttachments.Count; }
        }

        public string GetDisplayName(uint index)
        {
            return mAttachments[(int)index].Name;
        }

        public int GetType(uint index)
        {
            return mAttachments[(int)index].Type;
        }

        /// <summary>
        /// Blank: nothing is rendered.
        /// </summary>
        public Bitmap GetPreviewImage(uint index)
        {
            return BlankImage.Create();
        }

        /// <summary>
        /// A marked attachment is dropped from the document when the document is next saved.
        /// </summary>
        public void SetMarkedForDelete(uint index, bool marked)
        {
            mAttachments[(int)index].MarkedForDelete = marked;
        }

        /// <summary>
        /// Writes the attachment to path; returns non-zero on success, 0 on failure.
        /// </summary>
        public int Extract(uint index, string path)
        {
            bool done = false;
            if (index < Count)
            {
                try
                {
                    File.WriteAllBytes(path, mAttachments[(int)index].Bytes);
                    done = true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException
                                          || e is NotSupportedException || e is System.Security.SecurityException)
                {
                }
            }
            OnExtractionCompleted?.Invoke(index, done ? 0 : 1);
            return done ? 1 : 0;
        }
    }

    /// <summary>
    /// The section tool of a document.
    /// </summary>
    public class E_NET_XSection_Doc
    {
        public E_NET_XSection_Doc(IEdw_Doc doc)
        {
        }
    }

    /// <summary>
    /// The section plane of a view: its alignment, and whether it is flipped, shown and capped.
    /// </summary>
    public class E_NET_XSection_View
    {
        private double mX;
        private double mY;
        private double mZ = 1;

        public E_NET_XSection_View(E_NET_View view)
        {
        }

        public bool Flipped { get; set; }

        public bool ShowPlane { get; set; } = true;

        public bool ShowCap { get; set; } = true;

        /// <summary>
        /// The plane's normal: the axis of the last alignment, reversed when flipped.
        /// </summary>
        public E_NET_Normal Normal
        {
            get
            {
                double sign = Flipped ? -1 : 1;
                return new E_NET_Normal(sign * mX, sign * mY, sign * mZ);
            }
        }

        public void AlignToXAxis()
        {
            Align(1, 0, 0);
        }

        public void AlignToYAxis()
        {
            Align(0, 1, 0);
        }

        public void AlignToZAxis()
        {
            Align(0, 0, 1);
        }

        /// <summary>
        /// Aligns to the picked face; with no geometry the stand-in takes a face lying on no axis.
        /// </summary>
        public void AlignToFace()
        {
            double component = 1 / Math.Sqrt(3);
            Align(component, component, component);
        }

        /// <summary>
        /// Turns the camera to look along the plane's normal, which leaves the plane as it is.
        /// </summary>
        public void AlignCameraToPlane()
        {
        }

        private void Align(double x, double y, double z)
        {
            mX = x;
            mY = y;
            mZ = z;
        }
    }

    public class E_NET_Normal
    {
        public readonly double x;
        public readonly double y;
        public readonly double z;

        public E_NET_Normal(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// The measure tool of a document.
    /// </summary>
    public class E_NET_Measure_Doc
    {
        public E_NET_Measure_Doc(IEdw_Doc doc)
        {
        }

        public bool Allowed
        {
            get { return true; }
        }
    }

    /// <summary>
    /// The measure tool of a view: which kinds of entity it picks, the units and the fraction
    /// format of its results. Nothing is picked in the stand-in, so there is no result.
    /// </summary>
    public class E_NET_Measure_View
    {
        private readonly Dictionary<MeasureFilterType, bool> mFilters = new Dictionary<MeasureFilterType, bool>();
        private DistUnits mDistanceUnits = DistUnits.cMillimeter;
        private AngleUnits mAngularUnits = AngleUnits.cDegree;
        private CylMsrType mCylindricalMeasureType = CylMsrType.cCenter;

        public E_NET_Measure_View(E_NET_View view)
        {
        }

        public event Action OnResultsChanged;

#pragma warning disable CS0067 // raised by the renderer on the user's picks, which the stand-in has none of
        public event Action OnSelectionsChanged;
#pragma warning restore CS0067

        public bool Allowed
        {
            get { return true; }
        }

        public string ResultString
        {
            get { return ""; }
        }

        /// <summary>
        /// The denominator of fractional results, 1 for none.
        /// </summary>
        public int Denominator { get; private set; } = 1;

        /// <summary>
        /// Whether fractional results are rounded to the nearest fraction.
        /// </summary>
        public bool RoundToNearestFraction { get; private set; }

        public DistUnits DistanceUnits
        {
            get { return mDistanceUnits; }
            set { mDistanceUnits = value; OnResultsChanged?.Invoke(); }
        }

        public AngleUnits AngularUnits
        {
            get { return mAngularUnits; }
            set { mAngularUnits = value; OnResultsChanged?.Invoke(); }
        }

        public CylMsrType CylindricalMeasureType
        {
            get { return mCylindricalMeasureType; }
            set { mCylindricalMeasureType = value; OnResultsChanged?.Invoke(); }
        }

        public int GetLinearUnitIndex
        {
            get { return (int)mDistanceUnits; }
        }

        public int GetAngularUnitIndex
        {
            get { return (int)mAngularUnits; }
        }

        public int GetCylMeasureTypeIndex
        {
            get { return (int)mCylindricalMeasureType; }
        }

        /// <summary>
        /// Whether entities of a kind are picked (true until its filter is set).
        /// </summary>
        public bool GetFilter(MeasureFilterType type)
        {
            return !mFilters.TryGetValue(type, out bool on) || on;
        }

        public void SetFilter(MeasureFilterType type, bool on)
        {
            mFilters[type] = on;
        }

        /// <summary>
        /// Every kind of entity may be picked.
        /// </summary>
        public bool GetFilterAllowed(MeasureFilterType type)
        {
            return true;
        }

        /// <summary>
        /// Whether the cylinder measure type applies, which takes a picked cylinder.
        /// </summary>
        public bool GetIsTypeEnabled()
        {
            return false;
        }

        /// <summary>
        /// Sets the fraction format of the results (a denominator of 1 for none).
        /// </summary>
        public void GetDenominator(int denominator, bool roundToNearest)
        {
            Denominator = denominator;
            RoundToNearestFraction = roundToNearest;
            OnResultsChanged?.Invoke();
        }
    }

    /// <summary>
    /// Kinds of entity the measure tool picks, in the order of edLib.MeasureFilter.
    /// </summary>
    public enum MeasureFilterType
    {
        cByVertex,
        cByEdge,
        cByFace,
        cByHole,
    }

    /// <summary>
    /// Length units, in the order of the unit lists (an index in a list is cast to this).
    /// </summary>
    public enum DistUnits
    {
        cMillimeter,
        cCentimeter,
        cMeter,
        cInch,
        cFoot,
        cMil,
    }

    /// <summary>
    /// Angle units, in the order of the unit list; the first is the default.
    /// </summary>
    public enum AngleUnits
    {
        cDegree,
        cRadian,
    }

    /// <summary>
    /// How a distance to a cylinder is measured, in the order of the list; the first is the one
    /// used when the list is disabled.
    /// </summary>
    public enum CylMsrType
    {
        cCenter,
        cMinimum,
        cMaximum,
    }
}
