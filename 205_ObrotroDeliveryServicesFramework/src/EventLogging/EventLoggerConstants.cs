/*
 * Shared constants for Windows event logging: where the event logger's settings sit in
 * configuration and the default event log name.
 */
using System.Xml.XPath;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging
{
    public static class EventLoggerConstants
    {
        public const string EventLoggerConfigPath = "obrotro.deliveryservices/windowsEventLogger";
        public const string DefaultEventLog = @"Obrotro Delivery Services";
    }
}
