// A plain stand-in for the Muneris SDK's core (device id, callback registry, cargo, text messages):
// no ad, billing or analytics service here. Callbacks are delivered at once, inside the call that causes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Muneris
{
	/// <summary>Base of every callback interface; objects handed to AddCallback implement some of them.</summary>
	public interface IMunerisCallback { }

	public interface ITextMessageCallback : IMunerisCallback
	{
		void OnTextMessageReceive(TextMessage textMessage);
	}

	public class TextMessage
	{
		private readonly string text;

		public TextMessage(string text) { this.text = text; }

		/// <summary>The message's text (the argument's meaning is not known here; the text is returned as sent).</summary>
		public string GetText(string separator)
		{
			return text;
		}
	}

	public class DeviceId
	{
		public string InstallId { get; private set; }

		public DeviceId(string installId) { InstallId = installId; }
	}

	public class MunerisException : Exception
	{
		public MunerisException(string message) : base(message) { }
	}

	public static class Muneris
	{
		private const string InstallIdFile = "muneris_install_id";
		private static readonly List<object> callbacks = new List<object>();
		private static readonly Hashtable cargo = new Hashtable();

		/// <summary>The install id is made once (a Guid) and kept in a file in the persistent folder.</summary>
		public static DeviceId GetDeviceId()
		{
			string path = Path.Combine(UnityEngine.Application.persistentDataPath, InstallIdFile);
			if (!File.Exists(path))
				File.WriteAllText(path, Guid.NewGuid().ToString());
			return new DeviceId(File.ReadAllText(path).Trim());
		}

		/// <summary>Registers a callback object; the services deliver to it through the callback interfaces it implements.</summary>
		public static void AddCallback(object callback, params string[] names)
		{
			if (callback != null && !callbacks.Contains(callback))
				callbacks.Add(callback);
		}

		public static void RemoveCallback(object callback, params string[] names)
		{
			callbacks.Remove(callback);
		}

		/// <summary>For the host and tests: the service sends the game a text message.</summary>
		public static void SendTextMessage(string text)
		{
			foreach (ITextMessageCallback cb in Callbacks<ITextMessageCallback>())
				cb.OnTextMessageReceive(new TextMessage(text));
		}

		/// <summary>Settings sent by the service: none here, so an empty table unless a test set some.</summary>
		public static Hashtable GetCargo()
		{
			return (Hashtable)cargo.Clone();
		}

		/// <summary>For tests only: the service sends this setting in the cargo.</summary>
		public static void TestSetCargo(string key, object value)
		{
			cargo[key] = value;
		}

		/// <summary>For the host and tests: forget every callback and the cargo, and put Facebook and the store back to their start.</summary>
		public static void Reset()
		{
			callbacks.Clear();
			cargo.Clear();
			global::Muneris.Facebook.Facebook.Reset();
			global::Muneris.VirtualStore.VirtualStore.Reset();
			global::Muneris.Takeover.Takeovers.Available.Clear();
		}

		/// <summary>The registered callbacks of type T, skipping destroyed engine objects.</summary>
		internal static List<T> Callbacks<T>() where T : class
		{
			List<T> result = new List<T>();
			foreach (object o in callbacks.ToArray())
			{
				UnityEngine.Object uo = o as UnityEngine.Object;
				if (!ReferenceEquals(uo, null) && uo == null)
					continue;
				T t = o as T;
				if (t != null)
					result.Add(t);
			}
			return result;
		}
	}
}
