/*
 * Validates the constructor arguments, then at run time resolves the configuration file under the
 * service folder. It hands that path, the configuration section, the event source name and the
 * account to EventLogUtilities.SetServiceEventLog. The only state is the five values captured by
 * the constructor. Rollback does nothing, so whatever the utility changed stays in place.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging
{
    // ReSharper disable once InconsistentNaming
    public class SetEventSourceStep : DeploymentStep
    {
        protected string ConfigurationFile { get; set; }
        protected string ServiceFolder { get; set; }
        protected NTAccount ServiceAccount { get; set; }
        protected string EventSourceName { get; set; }
        protected string ConfigurationSection { get; set; }

        public SetEventSourceStep(NTAccount account, string folder, string configFile, string sourceName, string configurationSection)
        {
            if (string.IsNullOrEmpty(folder))
            {
                throw new ArgumentNullException("folder");
            }

            // Only null is refused here, so an empty name passes; Path.Combine then returns the
            // folder itself, File.Exists reports false for a directory, and Execute throws
            // FileNotFoundException.
            if (configFile == null)
            {
                throw new ArgumentNullException("configFile");
            }

            if (string.IsNullOrEmpty(sourceName))
            {
                throw new ArgumentOutOfRangeException("sourceName");
            }

            if (string.IsNullOrEmpty(configurationSection))
            {
                throw new ArgumentOutOfRangeException("configurationSection");
            }
            ConfigurationFile = configFile;
            ServiceFolder = folder;
            ServiceAccount = account;
            EventSourceName = sourceName;
            ConfigurationSection = configurationSection;
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("SetEventSourceStep:Install starts");
            // If ConfigurationFile is rooted, Path.Combine ignores ServiceFolder, so folder C:\svc
            // with file D:\cfg\app.config resolves to D:\cfg\app.config.
            var fullPathToConfigurationFile = Path.Combine(ServiceFolder, ConfigurationFile);
            if (!File.Exists(fullPathToConfigurationFile))
            {
                throw new FileNotFoundException(fullPathToConfigurationFile, fullPathToConfigurationFile);
            }

            EventLogUtilities.SetServiceEventLog(fullPathToConfigurationFile, ConfigurationSection, EventSourceName, ServiceAccount);

            Trace.WriteLine("SetEventSourceStep:Install ends");
        }

        public override void RollBack()
        {
            // nothing to do here.
        }
    }
}
