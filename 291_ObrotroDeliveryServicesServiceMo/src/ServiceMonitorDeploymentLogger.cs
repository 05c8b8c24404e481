/*
 * Declares the event log category and message id for Service Monitor deployment errors and writes
 * the TCP port-in-use error to the default event log, with the port formatted into a resource
 * message.
 */
using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.ServiceMonitor.FeatureInstance.Properties;

namespace Obrotro.DeliveryServices.ServiceMonitor.FeatureInstance
{
    [LoggingConstantsClass]
    public class ServiceMonitorDeploymentLogger
    {
        [LoggingCategory("Service Monitor Deployer")]
        public const short ServiceMonitor = 2020;

        public const short TcpPortInUse = 1;

        public static void LogTcpPortInUseError(Exception exception, int tcpPort)
        {
            // Both shorts are cast to ushort for the log call.
            Logger.DefaultEventLog.LogMessage((ushort)TcpPortInUse, (ushort)ServiceMonitor, MessageType.Error, exception, 
                string.Format(Resources.ServiceMonitorTcpPortInUse, tcpPort));
        }
    }
}
