// Stand-in for the viewer engine (a CAD renderer that cannot be had here): a document opened
// from a file. It renders nothing; it keeps the lists the program reads, and a test may fill them.
using System.Collections.Generic;

namespace IEdw
{
    public class IEdw_Doc
    {
        private readonly string mFileName;
        private readonly IEdw_3DViewsMgr m3DViewsMgr = new IEdw_3DViewsMgr();
        private readonly IEdw_MBVMgr mMBVMgr = new IEdw_MBVMgr();

        public IEdw_Doc(string fileName)
        {
            mFileName = fileName;
        }

        public IEdw_3DViewsMgr Get3DViewsMgr() => m3DViewsMgr;

        public IEdw_MBVMgr GetMBVMgr() => mMBVMgr;
    }

    /// <summary>
    /// Saved views of a document: the seven standard orientations first, then the document's own.
    /// </summary>
    public class IEdw_3DViewsMgr
    {
        public List<string> Views { get; } = new List<string> { "Front", "Back", "Left", "Right", "Top", "Bottom", "Isometric" };
    }

    /// <summary>
    /// Model break views of a document, by name.
    /// </summary>
    public class IEdw_MBVMgr
    {
        public List<string> MBVs { get; } = new List<string>();

        public bool HasMBVs => MBVs.Count > 0;
    }
}
