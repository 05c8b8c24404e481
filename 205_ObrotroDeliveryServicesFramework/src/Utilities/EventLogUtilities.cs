namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities
{
    using System;
    using System.Diagnostics;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Xml;
    using Microsoft.Win32;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    /// <summary>
    /// Points a service's Windows event logger at an event source.
    /// </summary>
    public static class EventLogUtilities
    {
        /// <summary>
        /// The attribute of the windowsEventLogger section that names the event source.
        /// </summary>
        private const string SourceNameAttribute = "sourceName";

        private const string EventLogRegistryPath = @"SYSTEM\CurrentControlSet\Services\EventLog";

        /// <summary>
        /// Writes the event source into the given section of the configuration file, and lets the
        /// service account read the registry key of the source's log, which the logger needs to
        /// find its source.
        /// </summary>
        /// <param name="configurationFile">The configuration file of the service.</param>
        /// <param name="configurationSection">The section path below configuration, e.g. obrotro.deliveryservices/windowsEventLogger.</param>
        /// <param name="eventSourceName">An existing event source.</param>
        /// <param name="serviceAccount">The account the service runs as; null grants nothing.</param>
        public static void SetServiceEventLog(string configurationFile, string configurationSection, string eventSourceName, NTAccount serviceAccount)
        {
            if (!EventLog.SourceExists(eventSourceName))
            {
                throw new EventSourceNotFoundException { EventSourceName = eventSourceName };
            }

            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(configurationFile);
            var section = document.SelectSingleNode("/configuration/" + configurationSection) as XmlElement;
            if (section == null)
            {
                throw new ConfigSectionNotFoundException { SectionName = configurationSection };
            }

            if (serviceAccount != null)
            {
                GrantReadAccessToEventLog(EventLog.LogNameFromSourceName(eventSourceName, "."), eventSourceName, serviceAccount);
            }

            Trace.WriteLine(string.Format("[EventLogUtilities] Setting event source {0} in {1} of {2}", eventSourceName, configurationSection, configurationFile));
            section.SetAttribute(SourceNameAttribute, eventSourceName);
            document.Save(configurationFile);
        }

        private static void GrantReadAccessToEventLog(string logName, string eventSourceName, NTAccount serviceAccount)
        {
            using (var logKey = Registry.LocalMachine.OpenSubKey(EventLogRegistryPath + @"\" + logName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ReadKey | RegistryRights.ChangePermissions))
            {
                if (logKey == null)
                {
                    throw new EventSourceNotFoundException(string.Format(FrameworkStepsResources.EventSourceRegistryKeyNoFound, eventSourceName, logName))
                    {
                        EventSourceName = eventSourceName
                    };
                }

                Trace.WriteLine(string.Format("[EventLogUtilities] Granting {0} read access to event log {1}", serviceAccount, logName));
                var security = logKey.GetAccessControl();
                security.AddAccessRule(new RegistryAccessRule(serviceAccount, RegistryRights.ReadKey, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                logKey.SetAccessControl(security);
            }
        }
    }
}
