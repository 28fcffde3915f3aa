// Stand-in for UnityEngine's WWW (file://, the server folder stand-in, or a real HTTP GET; finishes on a later frame).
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
		readonly string m_Url;
		readonly int m_Frame;
		byte[] m_Bytes;
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		volatile bool m_Ready;
		Texture2D m_Texture;

		public WWW(string url)
		{
			m_Url = url;
			m_Frame = Time.frameCount;
			if (url == null) { Fail("Invalid URL"); return; }
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring(7));
				if (File.Exists(path)) Succeed(File.ReadAllBytes(path), "application/octet-stream");
				else Fail("Cannot connect to destination host");
				return;
			}
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) { Fail("Malformed URL"); return; }
			string folder = StandIn.Engine.ServerFolder;
			if (folder != null)
			{
				string hostDir = Path.Combine(folder, uri.Host);
				string rel = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
				if (rel.Length == 0 || rel.EndsWith("/")) rel += "index.html";
				string file = Path.Combine(hostDir, rel.Replace('/', Path.DirectorySeparatorChar));
				if (!Directory.Exists(hostDir)) Fail("Cannot resolve destination host");
				else if (!File.Exists(file)) { m_Headers["status"] = "HTTP/1.1 404 Not Found"; Fail("404 Not Found"); }
				else Succeed(File.ReadAllBytes(file), file.EndsWith(".xml") ? "text/xml" : file.EndsWith(".html") ? "text/html" : "text/plain");
				return;
			}
			Task.Run(() => Fetch(uri));
		}

		void Fetch(Uri uri)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					client.Timeout = TimeSpan.FromSeconds(20);
					HttpResponseMessage r = client.GetAsync(uri).Result;
					byte[] body = r.Content.ReadAsByteArrayAsync().Result;
					foreach (KeyValuePair<string, IEnumerable<string>> h in r.Headers) m_Headers[h.Key] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in r.Content.Headers) m_Headers[h.Key] = string.Join(", ", h.Value);
					m_Headers["status"] = "HTTP/1.1 " + (int)r.StatusCode + " " + r.ReasonPhrase;
					m_Bytes = body;
					if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Bytes = new byte[0];
				m_Error = (e.InnerException ?? e).Message;
			}
			m_Ready = true;
		}

		void Succeed(byte[] body, string contentType)
		{
			m_Bytes = body;
			m_Headers["status"] = "HTTP/1.1 200 OK";
			DateTime? serverDate = StandIn.Engine.ServerDate;
			m_Headers["date"] = (serverDate == null ? DateTime.UtcNow : serverDate.Value.Date + DateTime.UtcNow.TimeOfDay).ToString("r");
			m_Headers["content-type"] = contentType;
			m_Headers["content-length"] = body.Length.ToString();
			m_Ready = true;
		}

		void Fail(string error)
		{
			m_Bytes = new byte[0];
			m_Error = error;
			m_Ready = true;
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Ready && Time.frameCount > m_Frame; } }
		/// <summary>
		/// Only 0 or 1 here, unlike Unity's fraction downloaded.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_Headers : new Dictionary<string, string>(); } }
		public Texture2D texture
		{
			get
			{
				// The texture ignores the downloaded bytes and is kept once made, unlike Unity,
				// which decodes the data into a new texture on every read.
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.name = m_Url ?? ""; }
				return m_Texture;
			}
		}
		public void Dispose() { }

		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}
}
