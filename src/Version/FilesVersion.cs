/*
 * Reads a file-version manifest whose root element is "fs" into a dictionary that maps file paths
 * to VersionFile entries, with running totals of file count and sizes. parseFile loads bytes, a
 * path or a ready document and walks the tree recursively: elements carrying "n" are folders whose
 * names prefix the paths below them, and all other elements are files keyed by that prefix plus
 * "u". mergeXml joins the direct children of two manifests by "u" and saves them as one flat
 * manifest. VerionInfo parses a semicolon-separated line of "key=value" version fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using UnityEngine;
using LitJson;

namespace Version
{
#region FileXmlParser
    public class FileXmlParser
    {
        private uint m_fileCount;
        private uint m_fileTotalByte;
        private uint m_fileSpaceUsageBytes;
        private string m_smallVersion;

        /// <summary>
        /// parseFile returns this same instance each time, so a dictionary a caller keeps is
        /// cleared and refilled by the next parse.
        /// </summary>
        private Dictionary<string, VersionFile> m_fileInfoDict = new Dictionary<string, VersionFile>();
        //<filepath, FileInfo>

        private static readonly string v_key = "v";
        private static readonly string n_key = "n";
        private static readonly string u_key = "u";
        private static readonly string s_key = "s";
        private static readonly string z_key = "z";
        private static readonly string p_key = "p";

        public Dictionary<string, VersionFile> parseFile(byte[] bytes)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the manifest are not
            // fetched while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(new MemoryStream(bytes));
            return parseFile(xmlDoc);
        }

        public Dictionary<string, VersionFile> parseFile(string filePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filePath);
            return parseFile(xmlDoc);
        }

        public Dictionary<string, VersionFile> parseFile(XmlDocument xmlDoc)
        {
            m_fileInfoDict.Clear();

            if (null != xmlDoc)
            {
                // The root must be an element named "fs"; if it is not, the dictionary comes back
                // empty and smallVersion keeps its previous value.
                XmlElement rootElement = xmlDoc.SelectSingleNode("fs") as XmlElement;
                if (null != rootElement)
                {
                    m_smallVersion = rootElement.GetAttribute(FileXmlParser.v_key);
                    // Parsing begins at the root's first child with an empty path prefix.
                    parseElement(rootElement.FirstChild, string.Empty);
                }
            }

            return m_fileInfoDict;
        }

        public VersionFile getValue(string key)
        {
            if (m_fileInfoDict.ContainsKey(key))
            {
                return m_fileInfoDict[key];
            }
            return null;
        }

        public uint fileCount
        {
            get { return m_fileCount; }
        }

        public uint fileTotalByte
        {
            get { return m_fileTotalByte; }
        }

        public uint fileSpaceUsageByte
        {
            get { return m_fileSpaceUsageBytes; }
        }

        public string smallVersion
        {
            get { return m_smallVersion; }
        }

        public Dictionary<string, VersionFile> fileInfoDict
        {
            get { return m_fileInfoDict; }
        }

        public override string ToString()
        {
            return string.Format("[FileXmlParse: fileCount={0}, fileTotalByte={1}, smallVersion={2}",
                fileCount, fileTotalByte, smallVersion);
        }

        private void parseElement(XmlNode xmlNode, string fileName)
        {
            // The cast makes iteration end at the first sibling that is not an element.
            for (XmlElement element = xmlNode as XmlElement;
                null != element; element = element.NextSibling as XmlElement)
            {
                if (element.HasAttribute(n_key))
                {
                    // Folder prefixes build up with "/": a folder n="ui" holding a folder
                    // n="icons" holding u="a.png" yields the key "ui/icons/a.png".
                    parseElement(element.FirstChild, fileName + element.GetAttribute(n_key) + "/");
                }
                else
                {
                    string filePathKey = fileName + element.GetAttribute(u_key);
                    VersionFile versionFile = new VersionFile();

                    versionFile.version = element.GetAttribute(v_key);
                    // The "s" attribute is required; GetAttribute returns an empty string when it
                    // is missing, and uint.Parse then throws a FormatException.
                    versionFile.spaceSize = uint.Parse(element.GetAttribute(s_key));
                    // Priority is true only when "p" is exactly "1"; a missing or other value
                    // gives false.
                    versionFile.priority = (element.GetAttribute(p_key) == "1");
                    // A repeated path overwrites the earlier entry. Storing the object before its
                    // size is set still works, because the dictionary holds the same reference.
                    m_fileInfoDict[filePathKey] = versionFile;

                    // "z" is optional, and its absence counts as size 0.
                    string sizeStr = element.GetAttribute(z_key);
                    if (string.IsNullOrEmpty(sizeStr))
                    {
                        versionFile.size = 0;
                    }
                    else
                    {
                        versionFile.size = uint.Parse(sizeStr);
                    }
                    // Each parsed file adds to these totals through uint arithmetic: files with
                    // s=100 and s=50 raise the space total by 150.
                    m_fileSpaceUsageBytes += versionFile.spaceSize;
                    m_fileTotalByte += versionFile.size;

                    ++m_fileCount;
                }
            }
        }

        /// <summary>
        /// Both files are loaded completely before the merge, so a parse error in either one stops
        /// the merge before anything is saved.
        /// </summary>
        public static void mergeXml(string filePathMain, string filePathPatch, string savePath, bool usePatch = false)
        {
            XmlDocument xmlDocMain = new XmlDocument();
            XmlDocument xmlDocPatch = new XmlDocument();
            xmlDocMain.XmlResolver = null;
            xmlDocPatch.XmlResolver = null;
            xmlDocMain.Load(filePathMain);
            xmlDocPatch.Load(filePathPatch);

            mergeXml(xmlDocMain, xmlDocPatch, savePath, usePatch);
        }

        public static void mergeXml(XmlDocument xmlDocMain, XmlDocument xmlDocPatch, string savePath, bool usePatch = false)
        {
            XmlDocument mergedDoc = new XmlDocument();
            Dictionary<string, XmlNode> versionNodes = new Dictionary<string, XmlNode>();

            XmlElement rootElementMain = xmlDocMain.SelectSingleNode("fs") as XmlElement;
            XmlElement rootElementPatch = xmlDocPatch.SelectSingleNode("fs") as XmlElement;
            if (null != rootElementMain && null != rootElementPatch)
            {
                // The main root takes the patch's "v" only when both documents have an "fs" root.
                rootElementMain.SetAttribute(FileXmlParser.v_key, rootElementPatch.GetAttribute(FileXmlParser.v_key));
            }

            // The loop that runs second wins on matching "u" keys. With usePatch the patch entries
            // replace the main ones; without it the main entries replace the patch ones, and
            // patch-only entries are still kept. Only direct children of each root that carry a
            // non-empty "u" are collected, so folder elements marked with "n" are left out.
            if (usePatch)//patch覆盖main版本
            {
                foreach (XmlNode node in rootElementMain)
                {
                    XmlElement element = node as XmlElement;
                    string key = element.GetAttribute("u");
                    if (!string.IsNullOrEmpty(key))
                    {
                        versionNodes[key] = node;
                    }
                }
                foreach (XmlNode node in rootElementPatch)
                {
                    XmlElement element = node as XmlElement;
                    string key = element.GetAttribute("u");
                    if (!string.IsNullOrEmpty(key))
                    {
                        versionNodes[key] = node;
                    }
                }
            }
            else
            {
                foreach (XmlNode node in rootElementPatch)
                {
                    XmlElement element = node as XmlElement;
                    string key = element.GetAttribute("u");
                    if (!string.IsNullOrEmpty(key))
                    {
                        versionNodes[key] = node;
                    }
                }
                foreach (XmlNode node in rootElementMain)
                {
                    XmlElement element = node as XmlElement;
                    string key = element.GetAttribute("u");
                    if (!string.IsNullOrEmpty(key))
                    {
                        versionNodes[key] = node;
                    }
                }
            }

            // The merged root takes its version and "md5" from the patch document.
            XmlElement mergedRootElement = mergedDoc.CreateElement("fs");
            mergedRootElement.SetAttribute("v", rootElementPatch.GetAttribute("v"));
            mergedRootElement.SetAttribute("md5", rootElementPatch.GetAttribute("md5"));
            mergedDoc.AppendChild(mergedRootElement);

            // Every collected entry becomes a flat "d" element with its five attributes copied
            // over; an attribute the source lacks is written as an empty string. The order of
            // elements follows the dictionary's enumeration.
            foreach (KeyValuePair<string, XmlNode> versionNode in versionNodes)
            {
                var fileElement = mergedDoc.CreateElement("d");
                XmlElement version = versionNode.Value as XmlElement;
                fileElement.SetAttribute("u", version.GetAttribute("u"));
                fileElement.SetAttribute("v", version.GetAttribute("v"));
                fileElement.SetAttribute("s", version.GetAttribute("s"));
                fileElement.SetAttribute("z", version.GetAttribute("z"));
                fileElement.SetAttribute("p", version.GetAttribute("p"));
                mergedRootElement.AppendChild(fileElement);
            }

            // Save writes the merged document to savePath.
            mergedDoc.Save(savePath);
        }
    }
#endregion
#region VerionInfo
    /// <summary>
    /// Holds the version fields parsed from a version line, plus bundle sizes that are only set
    /// through the properties.
    /// </summary>
    public class VerionInfo
    {
        private string m_bigVersion;
        private string m_smallVersion;
        private string m_newPacketUrl;
        private long m_bundleSize;
        private long m_bundleDownloadSize;

        //增加bundle大版本号的一些属性
        private string m_bundleVersion = "0";

        public VerionInfo()
        {
        }

        /// <summary>
        /// Fields are taken by position, not by key: segment 0 is the big version, 1 the small
        /// version and the optional 2 the new-packet URL. For example "a=1.0; b=25; c=x" gives
        /// "1.0", "25" and "x". Input with fewer than two segments, or a null string, raises an
        /// exception that is caught, and the method returns false; any field already assigned
        /// before the exception keeps its new value.
        /// </summary>
        public bool parseVersionContent(string verContent)
        {
            try
            {
                char splitChar = ';';
                string[] versionInfos = verContent.Split(splitChar);
                m_bigVersion = getValue(versionInfos[0]).Trim();
                m_smallVersion = getValue(versionInfos[1]).Trim();
                // Every successful parse resets the bundle version to the small version, replacing
                // its default of "0" or any value set earlier.
                m_bundleVersion = m_smallVersion;

                if (versionInfos.Count() > 2)
                {
                    m_newPacketUrl = getValue(versionInfos[2]).Trim();
                }

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the trimmed text after the first '=', so "k = b=c" gives "b=c"; a segment
        /// without '=' gives an empty string.
        /// </summary>
        private string getValue(string keyValueContent)
        {
            char splitChar = '=';
            int idx = keyValueContent.IndexOf(splitChar);
            if (idx > -1)
            {
                return keyValueContent.Substring(idx + 1).Trim();
            }

            return string.Empty;
        }

        public string bigVersion
        {
            get { return m_bigVersion; }
            set { m_bigVersion = value; }
        }

        public string smallVersion
        {
            get { return m_smallVersion; }
            set { m_smallVersion = value; }
        }

        public string newPacketUrl
        {
            get { return m_newPacketUrl; }
        }

        public string bundleVersion
        {
            get { return m_bundleVersion; }
            set { m_bundleVersion = value; }
        }

        public long bundleDownloadSize
        {
            get { return m_bundleDownloadSize; }
            set { m_bundleDownloadSize = value; }
        }

        public long bundleSize
        {
            get { return m_bundleSize; }
            set { m_bundleSize = value; }
        }

    }
#endregion
}
