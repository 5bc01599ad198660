// A plain stand-in for the game's event server (the user and event API that EventSystemController calls) and for the
// image hosts that its banners and the friends' pictures link to: an HTTP server on 127.0.0.1, started by the host or a
// test, holding its users and events in memory. Events are what a test or the host adds (none by default); every path
// under /img/ answers a small PNG, other paths 404.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

public static class EventServer
{
	/// <summary>An event as the server lists it: a banner per language, with an image under /img/ unless noImage.</summary>
	public class Event
	{
		public int id;
		public DateTime start = DateTime.Now.AddDays(-1);
		public DateTime end = DateTime.Now.AddDays(1);
		public string repeats = "1";
		public int priority;
		public string defaultLang = "English";
		public string[] languages = { "English" };
		public bool noImage;
	}

	public static readonly List<Event> Events = new List<Event>();

	private static readonly Dictionary<string, string> users = new Dictionary<string, string>();
	private static readonly Dictionary<int, string> tokens = new Dictionary<int, string>();
	private static HttpListener listener;
	private static string root;

	// A 1x1 PNG (signature and header; the engine stand-in reads only its size).
	private static readonly byte[] png = {
		0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D, 0x49, 0x48, 0x44, 0x52,
		0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0, 0x1F, 0x15, 0xC4, 0x89 };

	/// <summary>Starts the server once (later calls return the same address): http://127.0.0.1:PORT/</summary>
	public static string Start()
	{
		lock (users)
		{
			if (listener != null)
				return root;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			root = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(root);
			listener.Start();
			listener.BeginGetContext(Serve, null);
			return root;
		}
	}

	/// <summary>The API address the client's URL setting takes: the API answers at root + "api.php?method/args".</summary>
	public static string ApiUrl { get { return Start() + "api.php"; } }

	/// <summary>For tests: no events (users and their tokens stay, as a server keeps its accounts).</summary>
	public static void Reset()
	{
		lock (users)
			Events.Clear();
	}

	private static void Serve(IAsyncResult result)
	{
		HttpListenerContext context;
		try { context = listener.EndGetContext(result); }
		catch (Exception) { return; }
		listener.BeginGetContext(Serve, null);
		int status = 200;
		byte[] body;
		lock (users)
			body = Answer(context.Request, ref status);
		try
		{
			context.Response.StatusCode = status;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
		catch (Exception) { }
	}

	private static byte[] Answer(HttpListenerRequest request, ref int status)
	{
		string path = request.Url.AbsolutePath;
		if (path.StartsWith("/img/"))
			return png;
		if (path != "/api.php")
		{
			status = 404;
			return new byte[0];
		}
		string[] call = Uri.UnescapeDataString(request.Url.Query.TrimStart('?')).Split('/');
		Hashtable answer = new Hashtable();
		if (call[0] == "user" && request.HttpMethod == "POST")
		{
			string name = "user" + (users.Count + 1), passwd = Guid.NewGuid().ToString("N");
			users[name] = passwd;
			answer["http_status"] = 201;
			answer["user_name"] = name;
			answer["user_passwd"] = passwd;
			Login(name, answer);
		}
		else if (call[0] == "user" && call.Length == 3 && users.ContainsKey(call[1]) && users[call[1]] == call[2])
		{
			answer["http_status"] = 200;
			Login(call[1], answer);
		}
		else if (call[0] == "events" && Signed(request, call))
			return Encoding.UTF8.GetBytes(MiniJSON.jsonEncode(List()));
		else
		{
			answer["http_status"] = 401;
			answer["error"] = "unauthorized";
		}
		return Encoding.UTF8.GetBytes(MiniJSON.jsonEncode(answer));
	}

	private static void Login(string name, Hashtable answer)
	{
		int accessId = tokens.Count + 1;
		tokens[accessId] = Guid.NewGuid().ToString("N");
		answer["auth_token"] = tokens[accessId];
		answer["access_id"] = accessId;
	}

	// "DCCS access_id:hex(HMAC-SHA1(auth_token, GET + method + args))"
	private static bool Signed(HttpListenerRequest request, string[] call)
	{
		string header = request.Headers["Authorization"] ?? string.Empty;
		string[] parts = header.Replace("DCCS ", string.Empty).Split(':');
		int accessId;
		if (parts.Length != 2 || !int.TryParse(parts[0], out accessId) || !tokens.ContainsKey(accessId))
			return false;
		using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(tokens[accessId])))
		{
			string signed = "GET" + string.Join(string.Empty, call);
			return BitConverter.ToString(hmac.ComputeHash(Encoding.ASCII.GetBytes(signed))).Replace("-", string.Empty).ToLower() == parts[1];
		}
	}

	private static ArrayList List()
	{
		ArrayList list = new ArrayList();
		foreach (Event e in Events)
		{
			Hashtable config = new Hashtable();
			config["default_lang"] = e.defaultLang;
			config["delete"] = "0";
			config["disable"] = "0";
			foreach (string lang in e.languages)
			{
				Hashtable banner = new Hashtable();
				string image = root + (e.noImage ? "none/" : "img/") + "event" + e.id + "_" + lang + ".png";
				banner["imgsd"] = image;
				banner["imghd"] = image;
				banner["linkurl"] = root + "event/" + e.id;
				config[lang] = banner;
			}
			Hashtable item = new Hashtable();
			item["event_id"] = e.id;
			item["start_date"] = e.start.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			item["end_date"] = e.end.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			item["now"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			item["repeats"] = e.repeats;
			item["priority"] = e.priority;
			item["type"] = "banner";
			item["config"] = config;
			list.Add(item);
		}
		return list;
	}
}
