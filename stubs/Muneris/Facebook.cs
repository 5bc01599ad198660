// A plain stand-in for the Muneris SDK's Facebook (sign-in and Graph): login succeeds for a local user, and Graph
// calls and dialogs answer from an in-memory graph that a test or the host fills (empty by default).
using System.Collections;
using System.Collections.Generic;

namespace Muneris.Facebook
{
	public enum HttpMethod { GET, POST, DELETE }

	public class FacebookSessionException : MunerisException
	{
		public FacebookSessionException(string message) : base(message) { }
	}

	public class FacebookApiException : MunerisException
	{
		public FacebookApiException(string message) : base(message) { }
	}

	public class FacebookDialogException : MunerisException
	{
		public FacebookDialogException(string message) : base(message) { }
	}

	public interface IFacebookSessionCallback : IMunerisCallback
	{
		void OnFacebookLogin(FacebookSessionException exception);
		void OnFacebookLogout(FacebookSessionException exception);
	}

	public interface IFacebookApiCallback : IMunerisCallback
	{
		void OnFacebookApiRespond(Hashtable graphObject, Hashtable cargo, FacebookApiException exception);
	}

	public interface IFacebookDialogCallback : IMunerisCallback
	{
		void OnFacebookDialogDialogRespond(Hashtable graphObject, Hashtable cargo, FacebookDialogException exception);
	}

	public static class Facebook
	{
		/// <summary>The local user that a login signs in; "me" answers with its id and name.</summary>
		public static string LocalUserId = "1000";
		public static string LocalUserName = "Local Player";

		/// <summary>The in-memory graph: path without leading '/' (e.g. "me/apprequests") -> answer; a dialog action
		/// (e.g. "apprequests") -> its answer. A path not here answers an empty list {"data": []}, "me" the local user,
		/// a dialog an empty table.</summary>
		public static readonly Dictionary<string, Hashtable> Graph = new Dictionary<string, Hashtable>();

		private static bool loggedIn;
		private static string failNextPath;

		public static bool IsLoggedIn()
		{
			return loggedIn;
		}

		public static void LoginForRead(List<string> permissions)
		{
			loggedIn = true;
			foreach (IFacebookSessionCallback cb in global::Muneris.Muneris.Callbacks<IFacebookSessionCallback>())
				cb.OnFacebookLogin(null);
		}

		public static void Logout()
		{
			loggedIn = false;
			foreach (IFacebookSessionCallback cb in global::Muneris.Muneris.Callbacks<IFacebookSessionCallback>())
				cb.OnFacebookLogout(null);
		}

		/// <summary>A Graph call: GET answers a copy of the graph's entry; DELETE removes the object (and list items with its
		/// id); POST is accepted, a score becoming the local user's score in the score lists. The answer goes to every
		/// IFacebookApiCallback with the cargo.</summary>
		public static void ExecuteApi(string path, Hashtable param, List<string> permissions, HttpMethod method, Hashtable cargo)
		{
			string key = path.TrimStart('/');
			Hashtable graphObject = null;
			FacebookApiException exception = null;
			if (!loggedIn)
				exception = new FacebookApiException("Facebook session is not open.");
			else if (key == failNextPath)
			{
				failNextPath = null;
				exception = new FacebookApiException("The call to " + key + " failed.");
			}
			else if (method == HttpMethod.GET)
				graphObject = Get(key);
			else
			{
				if (method == HttpMethod.DELETE)
					Delete(key);
				else if (key == "me/scores")
					PostScore(param["score"]);
				graphObject = new Hashtable();
				graphObject["success"] = true;
			}
			foreach (IFacebookApiCallback cb in global::Muneris.Muneris.Callbacks<IFacebookApiCallback>())
				cb.OnFacebookApiRespond(graphObject, cargo, exception);
		}

		/// <summary>A dialog the local user completes at once; answers the graph's entry for the action.</summary>
		public static void ShowDialog(string action, Hashtable param, Hashtable cargo)
		{
			Hashtable graphObject = null;
			FacebookDialogException exception = null;
			if (!loggedIn)
				exception = new FacebookDialogException("Facebook session is not open.");
			else if (!Graph.TryGetValue(action, out graphObject))
				graphObject = new Hashtable();
			foreach (IFacebookDialogCallback cb in global::Muneris.Muneris.Callbacks<IFacebookDialogCallback>())
				cb.OnFacebookDialogDialogRespond(graphObject, cargo, exception);
		}

		private static Hashtable Get(string key)
		{
			Hashtable answer;
			if (Graph.TryGetValue(key, out answer))
			{
				answer = (Hashtable)answer.Clone();
				if (answer["data"] is ArrayList)
					answer["data"] = ((ArrayList)answer["data"]).Clone();
				return answer;
			}
			answer = new Hashtable();
			if (key == "me")
			{
				answer["id"] = LocalUserId;
				answer["name"] = LocalUserName;
			}
			else
				answer["data"] = new ArrayList();
			return answer;
		}

		private static void Delete(string key)
		{
			Graph.Remove(key);
			foreach (Hashtable node in Graph.Values)
			{
				ArrayList data = node["data"] as ArrayList;
				if (data == null)
					continue;
				for (int i = data.Count - 1; i >= 0; i--)
				{
					Hashtable item = data[i] as Hashtable;
					if (item != null && key.Equals(item["id"]))
						data.RemoveAt(i);
				}
			}
		}

		private static void PostScore(object score)
		{
			foreach (Hashtable node in Graph.Values)
			{
				ArrayList data = node["data"] as ArrayList;
				if (data == null)
					continue;
				foreach (object o in data)
				{
					Hashtable item = o as Hashtable;
					Hashtable user = item == null ? null : item["user"] as Hashtable;
					if (user != null && item.ContainsKey("score") && LocalUserId.Equals(user["id"]))
						item["score"] = score;
				}
			}
		}

		/// <summary>For tests only: the next Graph call on this path (without leading '/') answers an error.</summary>
		public static void TestFailNextCall(string path)
		{
			failNextPath = path;
		}

		internal static void Reset()
		{
			loggedIn = false;
			failNextPath = null;
			Graph.Clear();
			LocalUserId = "1000";
			LocalUserName = "Local Player";
		}
	}
}
