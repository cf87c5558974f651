using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Version
{
    /// <summary>
    /// Unpacks a zip into a folder one entry per call, so a large archive is spread over frames.
    /// A failed entry throws; callers turn that into their own error state.
    /// </summary>
    public class ZipHelper
    {
        private ZipFile m_zipFile;
        private string m_target;
        private int m_index;

        /// <summary>
        /// Opens source for unpacking into target; false when the zip can't be opened.
        /// </summary>
        public bool init(string target, string source)
        {
            try
            {
                m_zipFile = new ZipFile(source);
            }
            catch (Exception)
            {
                return false;
            }
            m_target = Path.TrimEndingDirectorySeparator(Path.GetFullPath(target)) + Path.DirectorySeparatorChar;
            m_index = 0;
            return true;
        }

        /// <summary>
        /// Writes the next entry, making its folders; true once every entry is out.
        /// </summary>
        public bool DecompressLoop()
        {
            if (m_index < m_zipFile.Count)
            {
                ZipEntry entry = m_zipFile[m_index++];
                string path = Path.GetFullPath(m_target + entry.Name);
                if (!path.StartsWith(m_target, StringComparison.Ordinal))
                {
                    throw new IOException("zip entry outside the target folder: " + entry.Name);
                }

                if (entry.IsDirectory)
                {
                    Directory.CreateDirectory(path);
                }
                else if (entry.IsFile)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (Stream input = m_zipFile.GetInputStream(entry))
                    using (FileStream output = File.Create(path))
                    {
                        input.CopyTo(output);
                    }
                }
            }
            return m_index >= m_zipFile.Count;
        }

        public float getProcess()
        {
            if (m_zipFile == null || m_zipFile.Count == 0)
            {
                return 1f;
            }
            return (float)m_index / m_zipFile.Count;
        }

        public void uninit()
        {
            if (m_zipFile != null)
            {
                m_zipFile.Close();
                m_zipFile = null;
            }
        }
    }
}
