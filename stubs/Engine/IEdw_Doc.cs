// Stand-in for the viewer engine (a CAD renderer that cannot be had here): a document opened from a file; it renders nothing and keeps the lists the program reads, filled from the file's "kind=value" lines (or by a test).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace IEdw
{
    /// <summary>
    /// The file is read as text lines "kind=value" in file order (see ReadItems); lines of any
    /// other form, such as a binary CAD file's, are skipped.
    /// </summary>
    public class IEdw_Doc
    {
        private static int sLastID;

        private string mFileName;
        private byte[] mBytes;
        private readonly bool mReadOnly;
        private readonly IEdw_Doc mParent;
        private readonly IEdw_3DViewsMgr m3DViewsMgr;
        private readonly IEdw_MBVMgr mMBVMgr = new IEdw_MBVMgr();
        private readonly IEdw_ConfigMgr mConfigMgr;
        private readonly IEdw_ExplodeMgr mExplodeMgr = new IEdw_ExplodeMgr();
        private readonly IEdw_MagnifierMgr mMagnifierMgr = new IEdw_MagnifierMgr();
        private readonly IEdw_StudyMgr mStudyMgr = new IEdw_StudyMgr();
        private readonly IEdw_MassProperties mMassProperties;
        private readonly IEdw_AnimationMgr mAnimationMgr = new IEdw_AnimationMgr();
        private readonly IEdw_ViewingMgr mViewingMgr = new IEdw_ViewingMgr();
        private readonly IEdw_AnnotationMgr mAnnotationMgr = new IEdw_AnnotationMgr();
        private readonly IEdw_TableMgr mTableMgr = new IEdw_TableMgr();
        private readonly IEdw_WeldBeadMgr mWeldBeadMgr = new IEdw_WeldBeadMgr();

        /// <summary>
        /// A document of the named file, with no content: nothing is read from disk.
        /// </summary>
        public IEdw_Doc(string fileName)
            : this(fileName, new byte[0], false, false, null, -1)
        {
        }

        internal IEdw_Doc(string fileName, byte[] bytes, bool readOnly, bool renderSystem, IEdw_Doc parent, int attachmentId)
        {
            mFileName = fileName;
            mBytes = bytes;
            mReadOnly = readOnly;
            isRenderSystem = renderSystem;
            mParent = parent;
            AttachmentId = attachmentId;
            ID = Interlocked.Increment(ref sLastID);

            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            isAssembly = extension.Contains("asm");
            isPart = !isAssembly && !extension.Contains("drw");

            // A drawing has no section to show.
            HasNoSection = !isPart && !isAssembly;

            m3DViewsMgr = new IEdw_3DViewsMgr(this);
            List<(int Line, string Kind, string Value)> items = Items().ToList();
            mConfigMgr = new IEdw_ConfigMgr(this, items.Where(i => i.Kind == "configuration").Select(i => i.Value));
            mMassProperties = new IEdw_MassProperties(this);
            ReadItems(items);
        }

        /// <summary>
        /// The file's lines "kind=value", with their index among the file's lines.
        /// </summary>
        private IEnumerable<(int Line, string Kind, string Value)> Items()
        {
            string[] lines = Lines();
            for (int line = 0; line < lines.Length; line++)
            {
                if (Split(lines[line].Trim().TrimStart('\uFEFF'), '=', out string kind, out string value))
                    yield return (line, kind, value);
            }
        }

        private string[] Lines()
        {
            return Encoding.UTF8.GetString(mBytes).Split('\n');
        }

        /// <summary>
        /// Fills the lists from the file's items; configurations are read by the manager. Paths
        /// are relative to the document's folder, numbers invariant, in kilograms and metres.
        /// </summary>
        private void ReadItems(IEnumerable<(int Line, string Kind, string Value)> items)
        {
            string folder = Path.GetDirectoryName(mFileName) ?? "";
            foreach ((int line, string kind, string value) in items)
            {
                switch (kind)
                {
                    case "view":
                        m3DViewsMgr.Views.Add(value);
                        break;
                    case "breakview":
                        mMBVMgr.MBVs.Add(value);
                        break;
                    case "explode":
                        mExplodeMgr.Explodes.Add(value);
                        break;
                    case "animation":
                        mAnimationMgr.Animations.Add(value);
                        break;
                    case "annotationview":
                        mAnnotationMgr.Views.Add(mAnnotationMgr.Views.Count, new Dictionary<string, bool> { { "anvw_" + value, false } });
                        break;
                    case "property":
                        if (Split(value, '=', out string name, out string text))
                            CustomProperties[name] = text;
                        break;
                    case "configproperty":
                        IEdw_Config config = Split(value, ':', out string configName, out string property)
                            ? mConfigMgr.Configs.Find(c => c.Name == configName) : null;
                        if (config != null && Split(property, '=', out name, out text))
                            config.Properties[name] = text;
                        break;
                    case "table":
                        mTableMgr.Tables.Add(new IEdw_Table { ID = mTableMgr.Tables.Count, Name = value });
                        break;
                    case "weldbead":
                        mWeldBeadMgr.Welds.Add(new IEdw_WeldBead { ID = mWeldBeadMgr.Welds.Count, Name = value });
                        break;
                    case "mass":
                        mMassProperties.Mass = Number(value);
                        break;
                    case "volume":
                        mMassProperties.Volume = Number(value);
                        break;
                    case "surfacearea":
                        mMassProperties.SurfaceArea = Number(value);
                        break;
                    case "centerofmass":
                        string[] xyz = value.Split(',');
                        if (xyz.Length == 3)
                        {
                            mMassProperties.CenterOfMassX = Number(xyz[0]);
                            mMassProperties.CenterOfMassY = Number(xyz[1]);
                            mMassProperties.CenterOfMassZ = Number(xyz[2]);
                        }
                        break;
                    case "attachment":
                        byte[] bytes = IEdw_App.ReadBytes(Path.Combine(folder, value));
                        if (bytes != null)
                            Attachments.Add(new IEdw_Attachment { Name = Path.GetFileName(value), Type = AttachmentTypeOf(value), Bytes = bytes, Line = line });
                        break;
                    case "sky":
                        mSceneInfo.Skies.Add(Path.Combine(folder, value));
                        break;
                    case "floor":
                        mSceneInfo.Floors.Add(Path.Combine(folder, value));
                        break;
                    case "study":
                        mStudyMgr.AddStudy(value);
                        break;
                    case "fixture":
                        mStudyMgr.Fixtures.Add(value);
                        break;
                    case "force":
                        mStudyMgr.Forces.Add(value);
                        break;
                    case "pressure":
                        mStudyMgr.Pressures.Add(value);
                        break;
                    case "node":
                        SceneNodes.Add(new IEdw_NSnode { NodeID = SceneNodes.Count + 1, Name = value });
                        break;
                }
            }
        }

        private static bool Split(string text, char at, out string left, out string right)
        {
            int index = text.IndexOf(at);
            left = index > 0 ? text.Substring(0, index) : null;
            right = index > 0 ? text.Substring(index + 1) : null;
            return index > 0;
        }

        /// <summary>
        /// An invariant-culture number; 0 when the text is none.
        /// </summary>
        private static double Number(string text)
        {
            return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : 0;
        }

        /// <summary>
        /// The attachment's type code, by its extension, in the order of AttachmentType in the
        /// program: 0 unknown, 1 model, 2 drawing, 3 image, 4 document.
        /// </summary>
        private static int AttachmentTypeOf(string file)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (extension.Contains("drw"))
                return 2;
            if (extension.Contains("asm") || extension.Contains("prt"))
                return 1;
            if (new[] { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" }.Contains(extension))
                return 3;
            return extension.Length > 0 ? 4 : 0;
        }

        /// <summary>
        /// Unique in the process.
        /// </summary>
        public int ID { get; }

        /// <summary>
        /// The attachment's index in its parent document, or -1 for a document not opened as an
        /// attachment.
        /// </summary>
        public int AttachmentId { get; }

        /// <summary>
        /// The attachments of this document that are open as documents themselves.
        /// </summary>
        public List<IEdw_Doc> ChildDocs { get; } = new List<IEdw_Doc>();

        /// <summary>
        /// The files attached to this document.
        /// </summary>
        public List<IEdw_Attachment> Attachments { get; } = new List<IEdw_Attachment>();

        /// <summary>
        /// The document's custom properties, by name.
        /// </summary>
        public Dictionary<string, string> CustomProperties { get; } = new Dictionary<string, string>();

        public bool isPart { get; }

        public bool isAssembly { get; }

        public bool isRenderSystem { get; }

        /// <summary>
        /// Recorded as the program sets it from the section events of the 3D views; at start true
        /// for a drawing, false for a part or an assembly.
        /// </summary>
        public bool HasNoSection { get; set; }

        public bool HasShowAll3dViews { get; set; }

        public bool HasAnnotations
        {
            get { return mAnnotationMgr.Views.Count > 0; }
        }

        public string FilenameAndPath()
        {
            return mFileName;
        }

        public IEdw_Doc GetParentDoc()
        {
            return mParent;
        }

        /// <summary>
        /// Writes the document back to its file, less the lines of the attachments marked for
        /// delete. A read-only document is not written.
        /// </summary>
        public void Save()
        {
            if (mReadOnly)
                return;
            Write(mFileName);
        }

        /// <summary>
        /// A path ending in .jpg, .jpeg, .png or .bmp gets a preview image of the document in that
        /// format (blank: nothing is rendered) and the document keeps its path; any other path gets
        /// the document, which then takes that path.
        /// </summary>
        public void SaveAs(string path)
        {
            ImageFormat format = ImageFormatOf(path);
            if (format != null)
            {
                using (Bitmap preview = BlankImage.Create())
                    preview.Save(path, format);
                return;
            }

            Write(path);
            mFileName = path;
        }

        private void Write(string path)
        {
            HashSet<int> dropped = new HashSet<int>(Attachments.Where(a => a.MarkedForDelete).Select(a => a.Line));
            if (dropped.Count > 0)
            {
                Attachments.RemoveAll(a => a.MarkedForDelete);
                foreach (IEdw_Attachment attachment in Attachments)
                    attachment.Line -= dropped.Count(line => line < attachment.Line);
                mBytes = Encoding.UTF8.GetBytes(string.Join("\n", Lines().Where((text, line) => !dropped.Contains(line))));
            }
            File.WriteAllBytes(path, mBytes);
        }

        private static ImageFormat ImageFormatOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case ".png":
                    return ImageFormat.Png;
                case ".bmp":
                    return ImageFormat.Bmp;
                default:
                    return null;
            }
        }

        public IEdw_3DViewsMgr Get3DViewsMgr() => m3DViewsMgr;

        public IEdw_MBVMgr GetMBVMgr() => mMBVMgr;

        public IEdw_ConfigMgr GetConfigMgr() => mConfigMgr;

        public IEdw_ExplodeMgr GetExplodeMgr() => mExplodeMgr;

        public IEdw_MagnifierMgr GetMagnifierMgr() => mMagnifierMgr;

        public IEdw_StudyMgr GetStudyMgr() => mStudyMgr;

        public IEdw_MassProperties GetMassProperties() => mMassProperties;

        public IEdw_AnimationMgr GetAnimationMgr() => mAnimationMgr;

        public IEdw_ViewingMgr GetViewingMgr() => mViewingMgr;

        public IEdw_AnnotationMgr GetAnnotationMgr() => mAnnotationMgr;

        public IEdw_TableMgr GetTableMgr() => mTableMgr;

        public IEdw_WeldBeadMgr GetWeldBeadMgr() => mWeldBeadMgr;

        #region Render mode

        private readonly IEdw_Info mSceneInfo = new IEdw_Info();

        /// <summary>
        /// The top nodes of the document's render-mode scene tree.
        /// </summary>
        public List<IEdw_NSnode> SceneNodes { get; } = new List<IEdw_NSnode>();

        /// <summary>
        /// The scene's changes, in the order they were made.
        /// </summary>
        public List<IEdw_SceneSettings> SceneChanges { get; } = new List<IEdw_SceneSettings>();

        public long SelectedNodeID { get; private set; }

        public int SelectedNodeType { get; private set; } = -1;

        public string SelectedSky { get; set; }

        public string SelectedFloor { get; set; }

        public int SelectedLightIntensity { get; set; }

        public int SelectedFloorSize { get; set; }

        public bool HorizonFadeEnabled { get; set; }

        public bool ShadowEnabled { get; set; }

        /// <summary>
        /// The skies and floors the scene offers: image files.
        /// </summary>
        public IEdw_Info GetInfo() => mSceneInfo;

        /// <summary>
        /// Fills the node's children with the scene's top nodes.
        /// </summary>
        public void GetNSnode(IEdw_NSnode node)
        {
            node.Children.Clear();
            node.Children.AddRange(SceneNodes);
        }

        /// <summary>
        /// Type -1 clears the selection.
        /// </summary>
        public void SelectNSnode(long nodeID, int type)
        {
            SelectedNodeID = nodeID;
            SelectedNodeType = type;
        }

        public void SetSceneSettings(IEdw_SceneSettings settings) => SceneChanges.Add(settings);

        #endregion
    }

    /// <summary>
    /// A file attached to a document: its name, its type code and its content.
    /// </summary>
    public class IEdw_Attachment
    {
        public string Name { get; set; }

        public int Type { get; set; }

        public byte[] Bytes { get; set; } = new byte[0];

        /// <summary>
        /// A marked attachment is dropped from the document when the document is next saved.
        /// </summary>
        public bool MarkedForDelete { get; set; }

        /// <summary>
        /// The index of its line among the document file's lines.
        /// </summary>
        internal int Line { get; set; }
    }

    /// <summary>
    /// The configurations of a document, the first of them active at start; a document that
    /// names none has one, "Default".
    /// </summary>
    public class IEdw_ConfigMgr
    {
        internal IEdw_ConfigMgr(IEdw_Doc doc, IEnumerable<string> names)
        {
            foreach (string name in names.DefaultIfEmpty("Default"))
                Configs.Add(new IEdw_Config(doc, name));
            ActiveConfig = Configs[0];
        }

        public List<IEdw_Config> Configs { get; } = new List<IEdw_Config>();

        public IEdw_Config ActiveConfig { get; private set; }

        /// <summary>
        /// The display state last shown; empty until one is.
        /// </summary>
        public string ActiveDisplayState { get; private set; } = "";

        /// <summary>
        /// Makes the named configuration the active one; an unknown name changes nothing.
        /// </summary>
        public void ShowConfiguration(string name)
        {
            ActiveConfig = Configs.Find(c => c.Name == name) ?? ActiveConfig;
        }

        public void ShowDisplayState(string name)
        {
            ActiveDisplayState = name;
        }
    }

    public class IEdw_Config
    {
        private readonly IEdw_Doc mDoc;

        public IEdw_Config(IEdw_Doc doc, string name)
        {
            mDoc = doc;
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The properties that belong to this configuration, by name.
        /// </summary>
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        /// <summary>
        /// True when the document holds a 3D view of this configuration: an entry "3dvw_..." whose
        /// text after its last underscore is this configuration's name.
        /// </summary>
        public bool Has3dViews
        {
            get { return mDoc.Get3DViewsMgr().Views.Any(v => v.StartsWith("3dvw_") && IEdw_3DViewsMgr.ConfigOf(v) == Name); }
        }
    }

    /// <summary>
    /// The mass properties of a document, in kilograms and metres (zero unless set),
    /// reported in the length unit and with the decimals asked for.
    /// </summary>
    public class IEdw_MassProperties
    {
        private readonly IEdw_Doc mDoc;

        internal IEdw_MassProperties(IEdw_Doc doc)
        {
            mDoc = doc;
        }

        public double Mass { get; set; }

        public double Volume { get; set; }

        public double SurfaceArea { get; set; }

        public double CenterOfMassX { get; set; }

        public double CenterOfMassY { get; set; }

        public double CenterOfMassZ { get; set; }

        /// <summary>
        /// Parts and assemblies have mass properties; drawings do not.
        /// </summary>
        public bool HasMassProperties
        {
            get { return mDoc.isPart || mDoc.isAssembly; }
        }

        /// <summary>
        /// The length unit of the last report, an index into E_NET.DistUnits.
        /// </summary>
        public int GetLengthUnit { get; private set; }

        /// <summary>
        /// The number of decimals of the last report.
        /// </summary>
        public int GetDecimalPlaces { get; private set; } = 2;

        /// <summary>
        /// The report, one property a line. Either index -1 keeps the one of the last report.
        /// </summary>
        public string GetMassProperties(int decimalPlaces, int lengthUnit)
        {
            if (decimalPlaces >= 0)
                GetDecimalPlaces = decimalPlaces;
            if (lengthUnit >= 0 && lengthUnit < Units.Length)
                GetLengthUnit = lengthUnit;

            string format = "F" + GetDecimalPlaces;
            double perMetre = Units[GetLengthUnit].PerMetre;
            string unit = Units[GetLengthUnit].Name;
            return "Mass = " + Mass.ToString(format) + " kilograms\n"
                + "Volume = " + (Volume * Math.Pow(perMetre, 3)).ToString(format) + " cubic " + unit + "\n"
                + "Surface area = " + (SurfaceArea * Math.Pow(perMetre, 2)).ToString(format) + " square " + unit + "\n"
                + "Center of mass (" + unit + "): X = " + (CenterOfMassX * perMetre).ToString(format)
                + " Y = " + (CenterOfMassY * perMetre).ToString(format)
                + " Z = " + (CenterOfMassZ * perMetre).ToString(format);
        }

        /// <summary>
        /// The length units in the order of E_NET.DistUnits, with how many of each make a metre.
        /// </summary>
        private static readonly (string Name, double PerMetre)[] Units =
        {
            ("millimeters", 1000.0),
            ("centimeters", 100.0),
            ("meters", 1.0),
            ("inches", 1.0 / 0.0254),
            ("feet", 1.0 / 0.3048),
            ("mils", 1.0 / 0.0000254),
        };
    }

    /// <summary>
    /// The blank image the stand-in gives wherever the engine would render a picture.
    /// </summary>
    internal static class BlankImage
    {
        internal static Bitmap Create()
        {
            Bitmap bitmap = new Bitmap(128, 128);
            using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.Clear(Color.White);
            return bitmap;
        }
    }
}
