// Stand-in for the PLM client library (the server cannot be had here): the local side, i.e. downloaded files, the search results shown and their previews.
using System.Collections.Generic;
using System.IO;

namespace eDrawings3DExperience
{
    public class OffLineCacheHelper
    {
        private readonly string mIndexFile;
        private readonly ConnectMgr mMgr;

        /// <summary>
        /// Reads the downloaded files recorded in indexFile, if it exists.
        /// </summary>
        public OffLineCacheHelper(string indexFile, ConnectMgr mgr)
        {
            mIndexFile = indexFile;
            mMgr = mgr;
            DownloadedFiles = SWFileInfoWrapper.ReadAll(indexFile);
        }

        /// <summary>
        /// Preview image file by document oid, filled by UpdatePreviews.
        /// </summary>
        public static Dictionary<string, string> ImageCache { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The manager's last search results by oid, as of the last Reconcile.
        /// </summary>
        public Dictionary<string, SWFileInfoWrapper> DisplayList { get; } = new Dictionary<string, SWFileInfoWrapper>();

        /// <summary>
        /// Files downloaded or checked in, by full local path.
        /// </summary>
        public Dictionary<string, SWFileInfoWrapper> DownloadedFiles { get; }

        /// <summary>
        /// The collaborative spaces the server had at the last Reconcile.
        /// </summary>
        public string[] ArrayOfCS { get; private set; } = new string[0];

        public void MarkFileAsDownloaded(string path, SWFileInfoWrapper info)
        {
            DownloadedFiles[path] = info;
        }

        public bool IsFileOffline(string path)
        {
            return DownloadedFiles.ContainsKey(path) && File.Exists(path);
        }

        public void Reconcile()
        {
            DisplayList.Clear();
            foreach (SWFileInfoWrapper lDoc in mMgr.Results)
            {
                DisplayList[lDoc.GetProperty("oid")] = lDoc;
            }

            string[] lSpaces = null;
            mMgr.GetListOfCollaborativeSpaces(ref lSpaces);
            ArrayOfCS = lSpaces;
        }

        /// <summary>
        /// Points ImageCache at the previews stored beside the listed documents.
        /// </summary>
        public void UpdatePreviews()
        {
            foreach (SWFileInfoWrapper lDoc in DisplayList.Values)
            {
                string lPreview = mMgr.PreviewOf(lDoc);
                if (File.Exists(lPreview))
                {
                    ImageCache[lDoc.GetProperty("oid")] = lPreview;
                }
                else
                {
                    ImageCache.Remove(lDoc.GetProperty("oid"));
                }
            }
        }

        public void WriteToXML()
        {
            SWFileInfoWrapper.WriteAll(mIndexFile, DownloadedFiles);
        }
    }
}
