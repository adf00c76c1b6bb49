// Stand-in for the PLM client library (the server cannot be had here): what is known of one document, as named properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace eDrawings3DExperience
{
    public class SWFileInfoWrapper
    {
        private readonly Dictionary<string, string> mProperties = new Dictionary<string, string>();
        private readonly List<SWFileInfoWrapper> mChildren = new List<SWFileInfoWrapper>();
        private SWFileInfoWrapper mParent;

        /// <summary>
        /// The wrappers that were given this one as their parent.
        /// </summary>
        internal IEnumerable<SWFileInfoWrapper> Children => mChildren;

        /// <summary>
        /// A property's value; an empty string when it was never set.
        /// </summary>
        public string GetProperty(string name)
        {
            return mProperties.TryGetValue(name, out string lValue) ? lValue : "";
        }

        public void GetProperty(string name, ref string value)
        {
            value = GetProperty(name);
        }

        public void SetProperty(string name, string value)
        {
            mProperties[name] = value ?? "";
        }

        /// <summary>
        /// Attaches this wrapper to the document it belongs to (a preview to its document, say).
        /// </summary>
        public void SetParent(SWFileInfoWrapper parent)
        {
            mParent?.mChildren.Remove(this);
            mParent = parent;
            parent?.mChildren.Add(this);
        }

        /// <summary>
        /// Reads the wrappers WriteAll wrote, by key (keys compare without case, as Windows paths
        /// do); none when the file does not exist.
        /// </summary>
        internal static Dictionary<string, SWFileInfoWrapper> ReadAll(string file)
        {
            var lAll = new Dictionary<string, SWFileInfoWrapper>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(file))
            {
                return lAll;
            }

            foreach (XElement lFile in XDocument.Load(file).Root.Elements("file"))
            {
                var lInfo = new SWFileInfoWrapper();
                foreach (XElement lProperty in lFile.Elements("property"))
                {
                    lInfo.SetProperty((string)lProperty.Attribute("name"), (string)lProperty.Attribute("value"));
                }

                lAll[(string)lFile.Attribute("key")] = lInfo;
            }

            return lAll;
        }

        /// <summary>
        /// Writes wrappers by key as plain XML: files/file[@key]/property[@name, @value].
        /// Parents are not kept.
        /// </summary>
        internal static void WriteAll(string file, Dictionary<string, SWFileInfoWrapper> all)
        {
            var lRoot = new XElement("files",
                all.Select(e => new XElement("file", new XAttribute("key", e.Key),
                    e.Value.mProperties.Select(p => new XElement("property", new XAttribute("name", p.Key), new XAttribute("value", p.Value))))));
            lRoot.Save(file);
        }
    }
}
