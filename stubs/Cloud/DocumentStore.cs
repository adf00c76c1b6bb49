// Stand-in for the PLM client library (the server cannot be had here): the server's documents, kept as files in a folder, and the sign-in cookies it issued.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace eDrawings3DExperience
{
    /// <summary>
    /// One sub-folder of the root per collaborative space, holding the documents under their
    /// titles and beside each its preview IMAGE_(title with extension .jpg). records.xml in the
    /// root keeps, by oid, what the last check-in said of a document (name, type, revision), who
    /// holds its lock (_LockedBy, empty by default) and whether it is in error (_ERROR "true").
    /// A document's oid is space/title. cookies.txt in the root keeps the cookies issued and not
    /// yet dropped, one a line.
    /// </summary>
    internal class DocumentStore
    {
        private const string DefaultSpace = "Default";
        private const string PreviewPrefix = "IMAGE_";
        private readonly string mRoot;
        private readonly string mRecordsFile;
        private readonly string mCookiesFile;

        public DocumentStore(string root)
        {
            mRoot = root;
            mRecordsFile = Path.Combine(root, "records.xml");
            mCookiesFile = Path.Combine(root, "cookies.txt");
            Directory.CreateDirectory(root);
            if (Spaces().Length == 0)
            {
                Directory.CreateDirectory(Path.Combine(root, DefaultSpace));
            }
        }

        public string[] Spaces()
        {
            return Directory.GetDirectories(mRoot).Select(Path.GetFileName).OrderBy(s => s, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// The documents whose title and type match the patterns ('*' for any run of characters;
        /// a blank pattern matches all), in the given space or, when it is blank, in all.
        /// </summary>
        public List<SWFileInfoWrapper> Search(string titlePattern, string typePattern, string space)
        {
            Dictionary<string, SWFileInfoWrapper> lRecords = SWFileInfoWrapper.ReadAll(mRecordsFile);
            var lFound = new List<SWFileInfoWrapper>();
            foreach (string lSpace in Spaces())
            {
                if (!string.IsNullOrWhiteSpace(space) && !string.Equals(space, lSpace, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                foreach (string lFile in Directory.GetFiles(Path.Combine(mRoot, lSpace)).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    string lTitle = Path.GetFileName(lFile);
                    if (lTitle.StartsWith(PreviewPrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    SWFileInfoWrapper lDoc = Describe(lSpace, lTitle, lRecords);
                    if (Matches(titlePattern, lTitle) && Matches(typePattern, lDoc.GetProperty("type")))
                    {
                        lFound.Add(lDoc);
                    }
                }
            }

            return lFound;
        }

        /// <summary>
        /// Copies the document named by the wrapper's oid into the folder under its filename; false
        /// when the store no longer has it.
        /// </summary>
        public bool Fetch(SWFileInfoWrapper doc, string folder)
        {
            string lFile = FileOf(doc.GetProperty("oid"));
            if (!File.Exists(lFile))
            {
                return false;
            }

            File.Copy(lFile, Path.Combine(folder, Path.GetFileName(doc.GetProperty("filename"))), true);
            return true;
        }

        /// <summary>
        /// Checks in dirname\title and its ViewableOf children into the wrapper's space (collabspace,
        /// else the space holding its title, else the first), records its name, type and revision
        /// (keeping its _LockedBy and _ERROR), and describes the stored document. A child whose
        /// file is missing is left out; a missing document throws.
        /// </summary>
        public SWFileInfoWrapper Store(SWFileInfoWrapper info)
        {
            string lSpace = SpaceOf(info);
            string lSpaceDir = Path.Combine(mRoot, lSpace);
            string lTitle = Path.GetFileName(info.GetProperty("title"));
            Directory.CreateDirectory(lSpaceDir);
            File.Copy(Path.Combine(info.GetProperty("dirname"), lTitle), Path.Combine(lSpaceDir, lTitle), true);
            foreach (SWFileInfoWrapper lChild in info.Children.Where(c => c.GetProperty("_RelationToParent") == "ViewableOf"))
            {
                string lChildTitle = Path.GetFileName(lChild.GetProperty("title"));
                string lSource = Path.Combine(lChild.GetProperty("dirname"), lChildTitle);
                if (File.Exists(lSource))
                {
                    File.Copy(lSource, Path.Combine(lSpaceDir, lChildTitle), true);
                }
            }

            Dictionary<string, SWFileInfoWrapper> lRecords = SWFileInfoWrapper.ReadAll(mRecordsFile);
            string lOid = OidOf(lSpace, lTitle);
            var lRecord = new SWFileInfoWrapper();
            lRecord.SetProperty("name", info.GetProperty("name"));
            lRecord.SetProperty("type", info.GetProperty("type"));
            lRecord.SetProperty("revision", info.GetProperty("revision"));
            lRecords.TryGetValue(lOid, out SWFileInfoWrapper lOld);
            lRecord.SetProperty("_LockedBy", lOld?.GetProperty("_LockedBy"));
            lRecord.SetProperty("_ERROR", lOld?.GetProperty("_ERROR"));
            lRecords[lOid] = lRecord;
            SWFileInfoWrapper.WriteAll(mRecordsFile, lRecords);
            return Describe(lSpace, lTitle, lRecords);
        }

        /// <summary>
        /// Whether the wrapper's space (collabspace, else the space holding its title) holds its
        /// title, and that document's record (empty when it has none).
        /// </summary>
        public bool Exists(SWFileInfoWrapper info, out SWFileInfoWrapper record)
        {
            string lSpace = SpaceOf(info);
            string lTitle = Path.GetFileName(info.GetProperty("title"));
            SWFileInfoWrapper.ReadAll(mRecordsFile).TryGetValue(OidOf(lSpace, lTitle), out record);
            record = record ?? new SWFileInfoWrapper();
            return File.Exists(Path.Combine(mRoot, lSpace, lTitle));
        }

        /// <summary>
        /// Whether the store issued this cookie and has not dropped it since.
        /// </summary>
        public bool HasCookie(string cookie)
        {
            return File.Exists(mCookiesFile) && File.ReadAllLines(mCookiesFile).Contains(cookie);
        }

        /// <summary>
        /// Keeps the cookie as issued, or drops it.
        /// </summary>
        public void KeepCookie(string cookie, bool keep)
        {
            IEnumerable<string> lOthers = (File.Exists(mCookiesFile) ? File.ReadAllLines(mCookiesFile) : new string[0]).Where(c => c != cookie);
            File.WriteAllLines(mCookiesFile, keep ? lOthers.Append(cookie) : lOthers);
        }

        /// <summary>
        /// Deletes the document named by the wrapper's oid, its preview and its record; false when
        /// the store does not have it.
        /// </summary>
        public bool Delete(SWFileInfoWrapper doc)
        {
            string lOid = doc.GetProperty("oid");
            string lFile = FileOf(lOid);
            if (!File.Exists(lFile))
            {
                return false;
            }

            File.Delete(lFile);
            string lPreview = PreviewOf(lOid);
            if (File.Exists(lPreview))
            {
                File.Delete(lPreview);
            }

            Dictionary<string, SWFileInfoWrapper> lRecords = SWFileInfoWrapper.ReadAll(mRecordsFile);
            if (lRecords.Remove(lOid))
            {
                SWFileInfoWrapper.WriteAll(mRecordsFile, lRecords);
            }

            return true;
        }

        /// <summary>
        /// Where the preview of the document with this oid is kept (the file may not exist): for
        /// space/gear.eprt, space/IMAGE_gear.jpg.
        /// </summary>
        public string PreviewOf(string oid)
        {
            int lSlash = oid.IndexOf('/');
            return lSlash <= 0 ? "" : FileOf(oid.Substring(0, lSlash + 1) + PreviewPrefix + Path.ChangeExtension(oid.Substring(lSlash + 1), ".jpg"));
        }

        // The wrapper's collabspace, else the first space holding its title, else (a new
        // document) the first space.
        private string SpaceOf(SWFileInfoWrapper info)
        {
            string lSpace = info.GetProperty("collabspace");
            if (!string.IsNullOrWhiteSpace(lSpace))
            {
                return Path.GetFileName(lSpace);
            }

            string lTitle = Path.GetFileName(info.GetProperty("title"));
            string[] lSpaces = Spaces();
            return lSpaces.FirstOrDefault(s => File.Exists(Path.Combine(mRoot, s, lTitle))) ?? (lSpaces.Length > 0 ? lSpaces[0] : DefaultSpace);
        }

        private static string OidOf(string space, string title)
        {
            return space + "/" + title;
        }

        // The file of the document with this oid; "" when the oid names no space.
        private string FileOf(string oid)
        {
            int lSlash = oid.IndexOf('/');
            if (lSlash <= 0)
            {
                return "";
            }

            return Path.Combine(mRoot, Path.GetFileName(oid.Substring(0, lSlash)), Path.GetFileName(oid.Substring(lSlash + 1)));
        }

        private static SWFileInfoWrapper Describe(string space, string title, Dictionary<string, SWFileInfoWrapper> records)
        {
            records.TryGetValue(OidOf(space, title), out SWFileInfoWrapper lRecord);
            var lDoc = new SWFileInfoWrapper();
            lDoc.SetProperty("oid", OidOf(space, title));
            lDoc.SetProperty("collabspace", space);
            lDoc.SetProperty("title", title);
            lDoc.SetProperty("filename", title);
            lDoc.SetProperty("name", lRecord?.GetProperty("name") ?? Path.GetFileNameWithoutExtension(title));
            lDoc.SetProperty("type", lRecord?.GetProperty("type") ?? "");
            lDoc.SetProperty("revision", lRecord?.GetProperty("revision") ?? "");
            lDoc.SetProperty("_LockedBy", lRecord?.GetProperty("_LockedBy") ?? "");
            return lDoc;
        }

        private static bool Matches(string pattern, string value)
        {
            if (string.IsNullOrWhiteSpace(pattern))
            {
                return true;
            }

            return Regex.IsMatch(value, "^" + Regex.Escape(pattern).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
        }
    }
}
