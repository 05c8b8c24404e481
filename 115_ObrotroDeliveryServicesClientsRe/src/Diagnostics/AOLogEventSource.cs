/*
 * Writes method entry, exit and error events to ETW through one shared instance. Entry and exit
 * events are verbose and tagged StartEnd, while errors are critical and tagged Error, so listeners
 * can filter by level and keyword.
 */
namespace Obrotro.DeliveryServicesClients.Resources.Diagnostics
{
	using System.Diagnostics.Tracing;

	[EventSource(Name = "Obrotro-StoreFront-DeliveryServicesClientsResources-AOLog",
		Guid = "3390CA1B-978D-4E21-AB7E-8A88E3F870A5")]
	public class AOLogEventSource : EventSource
	{
		private class SeverityLevel
		{
			// Severity levels recognized by ETW PS security Event Log
			public const EventLevel Critical = EventLevel.Critical;
			public const EventLevel Important = EventLevel.Warning;
			public const EventLevel Debug = EventLevel.Verbose;
		}

		/// <summary>
		/// Callers log through this static instance instead of creating their own event sources.
		/// </summary>
		public static readonly AOLogEventSource Tracer = new AOLogEventSource();

		[Event(1, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
		public void EntryTrace(string methodName)
		{
			// The id passed to WriteEvent must match the id in this method's Event attribute.
			WriteEvent(1, methodName);
		}

		[Event(2, Message = "{0} Exit", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
		public void ExitTrace(string methodName)
		{
			WriteEvent(2, methodName);
		}

		[Event(3, Message = "Error: {0}", Level = EventLevel.Critical, Keywords = Keywords.Error)]
		public void TraceErrorMsg(string message)
		{
			WriteEvent(3, message);
		}

		public class Keywords
		{
			/// <summary>
			/// Each keyword sets one distinct bit (1, 2, 64, 256), so listeners can combine them
			/// with OR.
			/// </summary>
			public const EventKeywords Error = (EventKeywords)1L;
			public const EventKeywords Information = (EventKeywords)2L;
			public const EventKeywords Warning = (EventKeywords)64L;
			public const EventKeywords StartEnd = (EventKeywords)256L;
		}
	}
}
