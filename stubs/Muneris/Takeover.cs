// A plain stand-in for the Muneris SDK's takeovers (full-screen ads and offers): there are none here.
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
		/// <summary>No ad service here, so no event has a takeover.</summary>
		public static bool HasTakeover(string eventName)
		{
			return false;
		}
	}
}
