// A plain stand-in for the Muneris SDK's app events (analytics): reports are logged and handed to the callbacks;
// an event that has a takeover (Takeovers.Available) shows it.
using System.Collections;
using System.Text;

namespace Muneris.AppEvent
{
	public interface IAppEventCallback : IMunerisCallback
	{
		void OnEvent(string eventName, Hashtable args);
	}

	public static class AppEvents
	{
		public static void Report(string eventName)
		{
			Report(eventName, null);
		}

		public static void Report(string eventName, Hashtable args)
		{
			StringBuilder line = new StringBuilder("AppEvent: ").Append(eventName);
			if (args != null)
				foreach (DictionaryEntry e in args)
					line.Append(' ').Append(e.Key).Append('=').Append(e.Value);
			UnityEngine.Debug.Log(line.ToString());
			foreach (IAppEventCallback cb in global::Muneris.Muneris.Callbacks<IAppEventCallback>())
				cb.OnEvent(eventName, args);
			if (global::Muneris.Takeover.Takeovers.HasTakeover(eventName))
				global::Muneris.Takeover.Takeovers.Show(eventName);
		}
	}
}
