// Stand-in for the viewer engine (a CAD renderer that cannot be had here): the studies, tables, weld beads and render-mode scene items of a document, as plain lists filled from the document's file (or by a test).
using System.Collections.Generic;

namespace IEdw
{
    /// <summary>
    /// The simulation studies of a document: a tree under a root node, and the names of its
    /// fixtures, forces and pressures.
    /// </summary>
    public class IEdw_StudyMgr
    {
        /// <summary>
        /// The root of the tree; its ChildIDs name the top studies.
        /// </summary>
        public IEdw_Study Root { get; } = new IEdw_Study { ID = 0, Name = "Studies", ParentID = -1 };

        /// <summary>
        /// Every study under the root.
        /// </summary>
        public List<IEdw_Study> Studies { get; } = new List<IEdw_Study>();

        public List<string> Fixtures { get; } = new List<string>();

        public List<string> Forces { get; } = new List<string>();

        public List<string> Pressures { get; } = new List<string>();

        public bool HasFixtures => Fixtures.Count > 0;

        public bool HasForces => Forces.Count > 0;

        public bool HasPressures => Pressures.Count > 0;

        public IEdw_Study GetRootNode()
        {
            return Root;
        }

        /// <summary>
        /// The study with that ID, or null.
        /// </summary>
        public IEdw_Study WrapID(long id)
        {
            return id == Root.ID ? Root : Studies.Find(s => s.ID == id);
        }

        /// <summary>
        /// Adds the study "NAME" under the root, or "PARENT/NAME" under the last study named
        /// PARENT (the root when there is none).
        /// </summary>
        internal void AddStudy(string text)
        {
            int slash = text.IndexOf('/');
            IEdw_Study parent = slash > 0 ? Studies.FindLast(s => s.Name == text.Substring(0, slash)) ?? Root : Root;
            IEdw_Study study = new IEdw_Study { ID = Studies.Count + 1, Name = text.Substring(slash + 1), ParentID = parent.ID };
            parent.ChildIDs.Add(study.ID);
            Studies.Add(study);
        }
    }

    public class IEdw_Study
    {
        public long ID { get; set; }

        public string Name { get; set; }

        public long ParentID { get; set; }

        public List<long> ChildIDs { get; } = new List<long>();

        public long HoopsID { get; set; }

        public int ImageID { get; set; }

        public int SelectedImageID { get; set; }
    }

    /// <summary>
    /// The tables of a document and the IDs of those selected in the view.
    /// </summary>
    public class IEdw_TableMgr
    {
        public bool HasTables { get; set; }

        public List<IEdw_Table> Tables { get; } = new List<IEdw_Table>();

        public List<long> SelectedTableIDs { get; } = new List<long>();

        /// <summary>
        /// The table with that ID, or null.
        /// </summary>
        public IEdw_Table WrapTableID(long id)
        {
            return Tables.Find(t => t.ID == id);
        }
    }

    public class IEdw_Table
    {
        public long ID { get; set; }

        public string Name { get; set; }

        public bool Visibility { get; set; } = true;
    }

    /// <summary>
    /// The weld beads of a document and the IDs of those selected in the view.
    /// </summary>
    public class IEdw_WeldBeadMgr
    {
        public List<IEdw_WeldBead> Welds { get; } = new List<IEdw_WeldBead>();

        public bool HasWelds => Welds.Count > 0;

        public List<long> SelectedWeldBeadIDs { get; } = new List<long>();

        /// <summary>
        /// The weld bead with that ID, or null.
        /// </summary>
        public IEdw_WeldBead WrapWeldBeadID(long id)
        {
            return Welds.Find(w => w.ID == id);
        }
    }

    public class IEdw_WeldBead
    {
        public long ID { get; set; }

        public string Name { get; set; }

        public bool Visibility { get; set; } = true;
    }

    /// <summary>
    /// A node of the render-mode scene tree: the caller sets the type it asks for, the scene
    /// fills the children.
    /// </summary>
    public class IEdw_NSnode
    {
        public int Type { get; set; }

        public long NodeID { get; set; }

        public string Name { get; set; }

        public List<IEdw_NSnode> Children { get; } = new List<IEdw_NSnode>();

        /// <summary>
        /// The tree shows a node by its name.
        /// </summary>
        public override string ToString() => Name;
    }

    /// <summary>
    /// One change to the render-mode scene: ModificationType says which field carries it.
    /// </summary>
    public class IEdw_SceneSettings
    {
        public int ModificationType { get; set; }

        public float LightIntensity { get; set; }

        public int FloorRepeats { get; set; }

        public bool IsHorizonFadeEnabled { get; set; }

        public bool IsShadowEnabled { get; set; }

        public string SkySelection { get; set; }

        public string FloorSelection { get; set; }

        public string EnvironmentFilePath { get; set; }
    }

    /// <summary>
    /// What the render-mode scene offers: the names of its skies and floors.
    /// </summary>
    public class IEdw_Info
    {
        public List<string> Skies { get; } = new List<string>();

        public List<string> Floors { get; } = new List<string>();
    }
}
