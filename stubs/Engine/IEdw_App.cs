// Stand-in for the viewer engine (a CAD renderer that cannot be had here): the application object, which opens documents, keeps the recent list and reads the options.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IEdw
{
    public class IEdw_App
    {
        private const int MaxRecentDocuments = 10;

        private readonly IEdw_Options mOptions = new IEdw_Options();
        private IEdw_Doc mActiveDoc;

        /// <summary>
        /// Paths of the documents opened last, newest first, each once, at most ten. Kept in
        /// RecentDocuments.txt in the data folder, so the list survives a restart.
        /// </summary>
        public List<string> RecentDocuments { get; } = new List<string>();

        public IEdw_App()
        {
            string[] lines = ReadLines(RecentDocumentsFile);
            foreach (string line in lines.Where(l => l.Trim().Length > 0))
            {
                if (RecentDocuments.Count < MaxRecentDocuments && !RecentDocuments.Contains(line, StringComparer.OrdinalIgnoreCase))
                    RecentDocuments.Add(line);
            }
        }

        /// <summary>
        /// The folder of the engine's files: edLib under the user's local application data.
        /// </summary>
        internal static string DataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "edLib"); }
        }

        private static string RecentDocumentsFile
        {
            get { return Path.Combine(DataFolder, "RecentDocuments.txt"); }
        }

        /// <summary>
        /// Returns null when the file cannot be read. The opened document becomes the active one
        /// and its path goes to the front of the recent list.
        /// </summary>
        public IEdw_Doc OpenDocument(string path, bool readOnly)
        {
            byte[] bytes = ReadBytes(path);
            if (bytes == null)
                return null;

            string fullPath = Path.GetFullPath(path);
            IEdw_Doc doc = new IEdw_Doc(fullPath, bytes, readOnly, IsRenderSystem(), null, -1);
            AddRecentDocument(fullPath);
            mActiveDoc = doc;
            return doc;
        }

        /// <summary>
        /// Opens an attachment extracted to tempPath as a child of parent, under the path it has
        /// beside its parent. It has no file of its own to save to, so it opens read-only; it is
        /// not added to the recent list.
        /// </summary>
        public IEdw_Doc OpenAttachment(string tempPath, string originalPath, IEdw_Doc parent, int attachmentId)
        {
            byte[] bytes = ReadBytes(tempPath);
            if (bytes == null)
                return null;

            IEdw_Doc doc = new IEdw_Doc(originalPath, bytes, true, IsRenderSystem(), parent, attachmentId);
            parent?.ChildDocs.Add(doc);
            mActiveDoc = doc;
            return doc;
        }

        public void ActivateDocument(IEdw_Doc doc)
        {
            mActiveDoc = doc;
        }

        public void CloseDocument(IEdw_Doc doc)
        {
            doc.GetParentDoc()?.ChildDocs.Remove(doc);
            if (mActiveDoc == doc)
                mActiveDoc = null;
        }

        public IEdw_Doc ActiveDocument()
        {
            return mActiveDoc;
        }

        public IEdw_Options GetOptions()
        {
            return mOptions;
        }

        private bool IsRenderSystem()
        {
            return mOptions.GetOptionInt("Render system") != 0;
        }

        private void AddRecentDocument(string path)
        {
            RecentDocuments.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
            RecentDocuments.Insert(0, path);
            if (RecentDocuments.Count > MaxRecentDocuments)
                RecentDocuments.RemoveRange(MaxRecentDocuments, RecentDocuments.Count - MaxRecentDocuments);

            // The list is a convenience: a folder that cannot be written only loses it at exit.
            try
            {
                Directory.CreateDirectory(DataFolder);
                File.WriteAllLines(RecentDocumentsFile, RecentDocuments);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }
        }

        internal static byte[] ReadBytes(string path)
        {
            try
            {
                return File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException
                                      || e is NotSupportedException || e is System.Security.SecurityException)
            {
                return null;
            }
        }

        /// <summary>
        /// The lines of a text file, or none when it is missing or cannot be read.
        /// </summary>
        internal static string[] ReadLines(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new string[0];
            }
        }
    }

    /// <summary>
    /// The engine's options, read from Options.txt in the data folder: lines "name=value".
    /// </summary>
    public class IEdw_Options
    {
        /// <summary>
        /// The value of the named option; 0 when the file, the name or a number is missing.
        /// </summary>
        public int GetOptionInt(string name)
        {
            foreach (string line in IEdw_App.ReadLines(Path.Combine(IEdw_App.DataFolder, "Options.txt")))
            {
                int equals = line.IndexOf('=');
                if (equals > 0 && line.Substring(0, equals).Trim() == name)
                    return int.TryParse(line.Substring(equals + 1).Trim(), out int value) ? value : 0;
            }
            return 0;
        }
    }
}
