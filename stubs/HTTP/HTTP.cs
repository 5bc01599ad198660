// A small working replacement for the UnityHTTP client (namespace HTTP): a request sent in the background over
// HttpClient; the caller polls isDone, then reads exception or response. A non-2xx status is a response, not an exception.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		private static readonly HttpClient client = new HttpClient();

		public string method;
		public Uri uri;
		public byte[] bytes;
		private readonly IDictionary headers = new Hashtable();

		private volatile bool done;
		public bool isDone { get { return done; } }
		public Exception exception { get; private set; }
		public Response response { get; private set; }

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		/// <summary>A POST of the form's body with the form's headers.</summary>
		public Request(string uri, UnityEngine.WWWForm form) : this("POST", uri)
		{
			bytes = form.data;
			IDictionary formHeaders = form.headers;
			foreach (DictionaryEntry h in formHeaders)
				headers[h.Key] = h.Value;
		}

		public void Send()
		{
			done = false;
			exception = null;
			response = null;
			Task.Run(async () =>
			{
				try
				{
					HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri);
					if (bytes != null)
						message.Content = new ByteArrayContent(bytes);
					foreach (DictionaryEntry h in headers)
					{
						string name = h.Key.ToString(), value = Convert.ToString(h.Value);
						if (!message.Headers.TryAddWithoutValidation(name, value) && message.Content != null)
							message.Content.Headers.TryAddWithoutValidation(name, value);
					}
					using (HttpResponseMessage r = await client.SendAsync(message).ConfigureAwait(false))
						response = new Response((int)r.StatusCode, r.ReasonPhrase, await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				}
				catch (Exception e)
				{
					exception = e;
				}
				done = true;
			});
		}
	}

	public class Response
	{
		public int status;
		public string message;
		public byte[] Bytes;

		public Response(int status, string message, byte[] bytes)
		{
			this.status = status;
			this.message = message;
			Bytes = bytes;
		}

		public string Text { get { return Bytes == null ? null : Encoding.UTF8.GetString(Bytes); } }
	}
}
