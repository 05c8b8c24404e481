/*
 * Writes trace events through one shared TraceSource named for store customization. The info,
 * warning and error helpers fix the event type and use event id 0, while Trace lets the caller
 * choose both.
 */
using System.Diagnostics;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public static class Tracer
	{
		private static readonly TraceSource Source = new TraceSource("Obrotro.DeliveryServices.StoreCustomization");

		public static void Trace(TraceEventType eventType, int id, string message, params object[] args)
		{
			Source.TraceEvent(eventType, id, message, args);
		}

		public static void TraceInfo(string message, params object[] args)
		{
			Source.TraceEvent(TraceEventType.Information, 0, message, args);
		}

		public static void TraceWarning(string message, params object[] args)
		{
			Source.TraceEvent(TraceEventType.Warning, 0, message, args);
		}

		public static void TraceError(string message, params object[] args)
		{
			Source.TraceEvent(TraceEventType.Error, 0, message, args);
		}
	}
}
