// Stand-in for Unity's engine WWW and WWWForm: no engine here; requests really go out through HttpClient in the background.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		volatile bool m_Done;

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			HttpRequestMessage req;
			try
			{
				req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers)
					{
						string k = h.Key.ToString(), v = Convert.ToString(h.Value);
						if (!req.Headers.TryAddWithoutValidation(k, v) && req.Content != null)
						{
							req.Content.Headers.Remove(k);
							req.Content.Headers.TryAddWithoutValidation(k, v);
						}
					}
			}
			catch (Exception e) { m_Error = e.Message; m_Done = true; return; }
			m_Task = Run(req);
		}

		async Task Run(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage resp = await s_Client.SendAsync(req).ConfigureAwait(false))
				{
					m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
			finally { m_Done = true; }
		}

		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (m_Done) t.LoadImage(m_Bytes);
				return t;
			}
		}
		/// <summary>
		/// Does nothing here, unlike Unity, which aborts a request still running.
		/// </summary>
		public void Dispose() { }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public Hashtable headers
		{
			get { Hashtable h = new Hashtable(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; }
		}
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? ""));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
