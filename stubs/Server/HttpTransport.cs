// Stands in for the web servers' HTTP layer: reads one HTTP/1.1 request from a socket and writes one response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace MidaVel.Server
{
    sealed class Request
    {
        public string Method;
        public string Host;     // the Host header without its port, lower case
        public string Path;     // repeated slashes taken as one
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body = string.Empty;

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>Null when the client closed the connection before a request line.</summary>
        public static Request Read(Stream stream)
        {
            string line = ReadLine(stream);
            if (string.IsNullOrEmpty(line))
                return null;

            var request = new Request();
            string[] parts = line.Split(' ');
            request.Method = parts[0].ToUpperInvariant();
            string target = parts.Length > 1 ? parts[1] : "/";

            // A header sent twice keeps only its last value here, whereas HTTP lets repeated
            // fields be joined into one comma-separated list.
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            string host = request.Header("Host") ?? string.Empty;
            request.Host = (host.Contains(":") ? host.Substring(0, host.IndexOf(':')) : host).ToLowerInvariant();

            int q = target.IndexOf('?');
            // Only repeated slashes change in the path: its percent escapes stay as sent, while
            // query keys and values go through Unescape.
            request.Path = Regex.Replace(q < 0 ? target : target.Substring(0, q), "/{2,}", "/");
            if (q >= 0)
            {
                foreach (string pair in target.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = eq < 0 ? pair : pair.Substring(0, eq);
                    string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                    request.Query[Unescape(key)] = Unescape(value);
                }
            }

            if (string.Equals(request.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
                stream.Flush();
            }

            var body = new MemoryStream();
            if (string.Equals(request.Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                // UnityWebRequest has a chunkedTransfer switch, so the engine stand-in may send chunks.
                int size;
                // Chunk extensions after ';' are dropped, and the trailer lines read after the
                // last chunk are thrown away rather than added to Headers.
                while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0)
                {
                    Copy(stream, body, size);
                    ReadLine(stream);
                }
                while (!string.IsNullOrEmpty(ReadLine(stream))) { }
            }
            else if (request.Header("Content-Length") != null)
            {
                Copy(stream, body, int.Parse(request.Header("Content-Length")));
            }
            // The body is decoded as UTF-8 whatever charset the Content-Type names.
            request.Body = Encoding.UTF8.GetString(body.ToArray());
            return request;
        }

        static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                    bytes.Add((byte)b);
            }
            if (b < 0 && bytes.Count == 0)
                return null;
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        static void Copy(Stream from, Stream to, int count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                int n = from.Read(buffer, 0, Math.Min(buffer.Length, count));
                if (n <= 0)
                    throw new EndOfStreamException("request body cut short");
                to.Write(buffer, 0, n);
                count -= n;
            }
        }
    }

    sealed class Response
    {
        public int Status;
        public string ContentType;
        public byte[] Body;

        public Response(int status, string text = "", string contentType = "application/json; charset=utf-8")
        {
            Status = status;
            ContentType = contentType;
            Body = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        public Response(int status, byte[] body, string contentType)
        {
            Status = status;
            ContentType = contentType;
            Body = body;
        }

        /// <summary>Every response closes its connection, so no request waits behind another.</summary>
        public void Write(Stream stream)
        {
            // The reason phrase is the HttpStatusCode name, so 404 sends "NotFound" rather than
            // "Not Found"; a code the enum lacks repeats its number.
            string head = "HTTP/1.1 " + Status + " " + (HttpStatusCode)Status + "\r\n"
                + "Content-Type: " + ContentType + "\r\n"
                + "Content-Length: " + Body.Length + "\r\n"
                + "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(Body, 0, Body.Length);
            stream.Flush();
        }
    }
}
