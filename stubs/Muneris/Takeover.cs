// A plain stand-in for the Muneris SDK's takeovers (full-screen ads and offers): there are none here unless a test adds one.
using System;

namespace Muneris.Takeover
{
	public class TakeoverEvent
	{
		public string Event { get; private set; }

		public TakeoverEvent(string eventName) { Event = eventName; }
	}

	public class TakeoverException : MunerisException
	{
		public TakeoverException(string message) : base(message) { }
	}

	public interface ITakeoverCallback : IMunerisCallback
	{
		void OnTakeoverRequestStart(TakeoverEvent takeoverEvent);
		void OnTakeoverLoaded(TakeoverEvent takeoverEvent);
		void OnTakeoverDismiss(TakeoverEvent takeoverEvent);
		void OnTakeoverFail(TakeoverEvent takeoverEvent, TakeoverException munerisException);
		void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent);
	}

	public static class Takeovers
	{
		/// <summary>The events that have a takeover: none (no ad service here) unless a test adds some.</summary>
		public static readonly System.Collections.Generic.List<string> Available = new System.Collections.Generic.List<string>();

		public static bool HasTakeover(string eventName)
		{
			return Available.Contains(eventName);
		}

		/// <summary>An app event that has a takeover shows it: request start, then loaded (on screen until dismissed).</summary>
		internal static void Show(string eventName)
		{
			foreach (ITakeoverCallback cb in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
				cb.OnTakeoverRequestStart(new TakeoverEvent(eventName));
			foreach (ITakeoverCallback cb in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
				cb.OnTakeoverLoaded(new TakeoverEvent(eventName));
		}

		/// <summary>For the host and tests: the player closes the takeover on screen (dismiss, then request end).</summary>
		public static void Dismiss(string eventName)
		{
			foreach (ITakeoverCallback cb in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
				cb.OnTakeoverDismiss(new TakeoverEvent(eventName));
			foreach (ITakeoverCallback cb in global::Muneris.Muneris.Callbacks<ITakeoverCallback>())
				cb.OnTakeoveRequestEnd(new TakeoverEvent(eventName));
		}
	}
}
