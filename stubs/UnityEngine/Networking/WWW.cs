// Stand-in for the obsolete UnityEngine.WWW: a GET through UnityWebRequest, with text, bytes, error and texture.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_Request;
        Texture2D m_Texture;

        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public string url => m_Request.url;
        public bool isDone => m_Request.isDone;
        public override bool keepWaiting => !isDone;
        public byte[] bytes => isDone ? m_Request.downloadHandler.data : new byte[0];
        public string text => isDone ? m_Request.downloadHandler.text : "";
        public long responseCode => m_Request.responseCode;

        // null when the transfer worked; for an HTTP status of 400 or more, "<code> <reason>" as Unity's WWW gives it.
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (m_Request.isNetworkError) return m_Request.error;
                if (m_Request.isHttpError) return m_Request.error.Replace("HTTP/1.1 ", "");
                return null;
            }
        }

        // The downloaded image (placeholder art: a texture sized from a PNG or JPEG header, else 8x8 as Unity's "?" image).
        public Texture2D texture
        {
            get
            {
                if (!isDone) return null;
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(8, 8);
                    m_Texture.LoadImage(bytes);
                    m_Texture.name = url;
                }
                return m_Texture;
            }
        }

        public void Dispose() => m_Request.Dispose();
    }
}
