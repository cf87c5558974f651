// Stand-in for the Unity engine's WWW: fetches for real, http(s) through HttpClient, file:// URLs and plain paths from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private readonly string m_url;
        private byte[] m_bytes;
        private string m_error;
        private long m_loaded;
        private long m_length = -1;
        private volatile bool m_done;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            Task.Run(() => fetch(postData, headers));
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so every call fetches again, unlike Unity,
        /// which reuses a cached copy of the same version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        private async Task fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (m_url.StartsWith("http://") || m_url.StartsWith("https://"))
                {
                    await fetchHttp(postData, headers);
                }
                else
                {
                    string path = m_url.StartsWith("file://") ? m_url.Substring(7) : m_url;
                    m_bytes = File.ReadAllBytes(path);
                    m_loaded = m_length = m_bytes.Length;
                }
            }
            catch (Exception e)
            {
                m_error = e.Message;
            }
            m_done = true;
        }

        private async Task fetchHttp(byte[] postData, Dictionary<string, string> headers)
        {
            // A client a request, so the proxy in force when the request starts is the one used.
            using (HttpClient client = new HttpClient())
            using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, m_url))
            {
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    m_length = response.Content.Headers.ContentLength ?? -1;
                    MemoryStream data = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        byte[] buffer = new byte[16384];
                        int read;
                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            data.Write(buffer, 0, read);
                            m_loaded += read;
                        }
                    }
                    m_bytes = data.ToArray();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
        }

        public string url
        {
            get { return m_url; }
        }

        public bool isDone
        {
            get { return m_done; }
        }

        // Null on success.
        public string error
        {
            get { return m_done ? m_error : null; }
        }

        public byte[] bytes
        {
            get { return m_done ? m_bytes : null; }
        }

        public string text
        {
            get
            {
                byte[] data = bytes;
                return data == null ? string.Empty : new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
            }
        }

        public float progress
        {
            get
            {
                if (m_done)
                {
                    return 1f;
                }
                return m_length > 0 ? (float)m_loaded / m_length : 0f;
            }
        }

        // No asset bundle format here.
        public AssetBundle assetBundle
        {
            get { return null; }
        }

        /// <summary>
        /// Empty here, so a fetch still running goes on to the end. Unity's Dispose aborts a
        /// request that is still in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
