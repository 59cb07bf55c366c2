// Stands in for Unity 5's WWW: file:// URLs and relative paths (from the application's folder) are
// read from disk on a later frame; there is no network, so any other URL fails with an error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        private readonly string m_url;
        private readonly float m_startTime;
        private bool m_isDone;
        private string m_error;
        private string m_text = "";

        public WWW(string url)
        {
            m_url = url;
            m_startTime = Time.realtimeSinceStartup;
        }

        public bool isDone
        {
            get
            {
                if (!m_isDone && Time.realtimeSinceStartup > m_startTime)
                {
                    m_isDone = true;
                    Load();
                }
                return m_isDone;
            }
        }

        public string error { get { return isDone ? m_error : null; } }

        public string text { get { return isDone ? m_text : ""; } }

        private void Load()
        {
            string path;
            if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = new Uri(m_url).LocalPath;
            }
            else if (m_url.Contains("://"))
            {
                m_error = "Cannot connect to destination host";
                return;
            }
            else
            {
                path = Path.Combine(AppContext.BaseDirectory, m_url);
            }

            try
            {
                m_text = File.ReadAllText(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                m_error = "Couldn't open file " + path;
            }
        }
    }
}
