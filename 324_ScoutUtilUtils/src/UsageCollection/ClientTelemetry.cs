/*
 * Defines the data point that AzureTelemetryClient.TrackEvent sends: an event name with one named
 * property or metric value. EventMessage holds a fixed set of ready-made points. The Type field
 * decides whether the value is sent as a number or as text.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;

namespace ScoutUtil.Utils.UsageCollection
{
    public class AzureTelemetryDataPoint
    {
        public string EventName;
        public string PropertyName;
        public PropertyType Type;
        public object PropertyValue;

        public AzureTelemetryDataPoint(String eventName, string propertyName, PropertyType type, object propertyValue)
        {
            EventName = eventName;
            PropertyName = propertyName;
            Type = type;
            PropertyValue = propertyValue;
        }
    }
    
    /// <summary>
    /// Shared instances created once; the event names are what appear in telemetry, and "Check End"
    /// exists in both a metric and a property form.
    /// </summary>
    public static class EventMessage
    {
        public static readonly AzureTelemetryDataPoint CHECK_START_METRIC_EVENT = new AzureTelemetryDataPoint("Check Start", null, PropertyType.METRIC, 1);
        public static readonly AzureTelemetryDataPoint CHECK_END_METRIC_EVENT = new AzureTelemetryDataPoint("Check End", null, PropertyType.METRIC, null);
        public static readonly AzureTelemetryDataPoint CHECK_END_PROPERTY_EVENT = new AzureTelemetryDataPoint("Check End", null, PropertyType.PROPERTY, null);
        /// <summary>
        /// The value is null here, so sending this point unchanged reports an empty platform
        /// string.
        /// </summary>
        public static readonly AzureTelemetryDataPoint SCOUT_START_PROPERTY_EVENT = new AzureTelemetryDataPoint("Scout Start", "scout.platform", PropertyType.PROPERTY, null);
    }
}
