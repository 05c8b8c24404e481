/*
 * Provides tracing cmdlets with helpers that turn a target into a trace label and a ConfigData of
 * feature instances plus their config file paths. A target is a single feature instance, all root
 * instances, the root instances that are web services, or a single config file. Root instances are
 * those whose ParentInstance is Guid.Empty; web service instances are the root ones whose Data
 * contains a SiteID key. An instance's config path comes from ConfigLocation on
 * ConfigurableFeatureInstanceBase, or else from the Data entry of that name, and is kept only if
 * the file exists. A lookup failure for one instance writes an error and leaves a null path, and
 * the other instances are still processed.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tracing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.IO;
    using System.Management.Automation;
    using System.ServiceProcess;
    
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Cmdlet base that provides helper functions for tracing management.
    /// </summary>
    public class DSTraceCmdletBase : DSCmdletBase
    {
        /// <summary>
        /// These four names serve as parameter set names for derived cmdlets, and the trace label
        /// methods below reuse them as text.
        /// </summary>
        protected const string SingleInstanceParameterSet = "SingleInstance";
        protected const string AllInstancesParameterSet = "AllInstances";
        protected const string AllUserFacingServicesParameterSet = "AllUserFacingServices";
        protected const string ConfigurationFileParameterSet = "ConfigurationFile";

        /// <summary>
        /// Gets the indentifier for a single feature instance
        /// </summary>
        /// <param name="instance">The instance</param>
        /// <returns>The indentifier</returns>
        protected string GetSingleInstanceTraceName(IFeatureInstance instance)
        {
            // For an instance whose Id is X, this returns "SingleInstance X".
            return string.Format("{0} {1}", SingleInstanceParameterSet, instance.Id);
        }

        /// <summary>
        /// Gets the indentifier for all framework instances
        /// </summary>
        /// <returns>The indentifier</returns>
        protected string GetAllInstancesTraceName()
        {
            return AllInstancesParameterSet;
        }

        /// <summary>
        /// Gets the indentifier for all web service instances
        /// </summary>
        /// <returns>The indentifier</returns>
        protected string GetAllUserFacingServicesTraceName()
        {
            return AllUserFacingServicesParameterSet;
        }

        /// <summary>
        /// Gets the indentifier for a configuration file
        /// </summary>
        /// <returns>The indentifier</returns>
        protected string GetConfigurationFileTraceName(string configFile)
        {
            // Only the file name is kept, so "C:\sites\web.config" gives "ConfigurationFile
            // web.config".
            return string.Format("ConfigurationFile {0}", Path.GetFileName(configFile));
        }

        protected ConfigData GetAllInstancesConfigData()
        {
            var instances = this.GetRootInstances();
            return this.GetFeatureInstanceConfigData(instances);
        }

        protected ConfigData GetAllUserFacingServicesConfigData()
        {
            var instances = this.GetWebServiceInstances();
            return this.GetFeatureInstanceConfigData(instances);
        }

        protected ConfigData GetConfigFileCmdletData(string configFile)
        {
            // FeatureInstances is null here, not an empty list, so any code reading ConfigData
            // must handle null for a config file target.
            return new ConfigData
                {
                    FeatureInstances = null, 
                    ConfigFiles = new List<string> { configFile }
                };
        }
        
        /// <summary>
        /// ConfigFiles has one entry per instance, in the same order as FeatureInstances. An entry
        /// is null where the instance has no existing config file or its lookup failed.
        /// </summary>
        protected ConfigData GetFeatureInstanceConfigData(params IFeatureInstance[] featureInstances)
        {
            return new ConfigData
            {
                FeatureInstances = featureInstances.ToList(), 
                ConfigFiles = featureInstances.Select(this.GetFeatureInstanceConfigFile).ToList()
            };
        }

        protected string GetFeatureInstanceConfigFile(IFeatureInstance featureInstance)
        {
            try
            {
                // The class name is used only in the verbose messages. If GetClass throws, the
                // catch below writes the error and this instance gets a null path.
                var className = featureInstance.FrameworkController.GetClass(featureInstance.ClassType).Name;
                var instanceIdentifier = string.Format("{0} ({1})", featureInstance.Id, className);
                this.WriteVerbose("Trying to find config for feature instance {0}", instanceIdentifier);
                var configFile = this.GetFeatureInstanceConfigFileInternal(featureInstance);

                // A null or empty path, a missing file, and an existence check that throws all
                // count as "no config file".
                if (!this.SafeFileExists(configFile))
                {
                    this.WriteVerbose("The feature instance {0} has no config file", instanceIdentifier);
                    return null;
                }

                return configFile;
            }
            catch (Exception ex)
            {
                // This calls the WriteError(Exception) overload below, which traces the exception
                // and writes a non-terminating error, so the caller's Select goes on to the next
                // instance.
                this.WriteError(ex);
                return null;
            }
        }
     
        private IFeatureInstance[] GetRootInstances()
        {
            var dsRegistry = DSRegistry.GetRegistry();
            var frameworkController = dsRegistry.FrameworkController;
            var featureInstances = frameworkController.GetChildInstances(null);
            // Only instances with no parent (Guid.Empty) are kept from what the controller returns
            // for a null argument, so nested child instances are left out.
            return featureInstances.Where(i => i.ParentInstance.Equals(Guid.Empty)).ToArray();
        }

        private IFeatureInstance[] GetWebServiceInstances()
        {
            var featureInstances = GetRootInstances();
            // Filtering starts from the root instances, so a nested instance with a SiteID key is
            // not included.
            return featureInstances.Where(instance => instance.Data.ContainsKey("SiteID")).ToArray();
        }

        private string GetFeatureInstanceConfigFileInternal(IFeatureInstance featureInstance)
        {
            // The typed ConfigLocation takes priority. An instance of this type returns its
            // ConfigLocation even when that is null, and Data is not consulted.
            var configurableFeatureInstance = featureInstance as ConfigurableFeatureInstanceBase;
            if (configurableFeatureInstance != null)
            {
                return configurableFeatureInstance.ConfigLocation;
            }

            var data = featureInstance.Data;
            if (data != null)
            {
                return data.GetOrDefault("ConfigLocation");
            }

            return null;
        }

        protected bool SafeFileExists(string file)
        {
            // An empty path short-circuits before File.Exists. Any exception is traced and treated
            // as "does not exist".
            try { return !string.IsNullOrEmpty(file) && File.Exists(file); }
            catch (Exception ex) { Trace.WriteLine(ex); return false; }
        }

        protected void WriteVerbose([Localizable(false)] string format, params object[] args)
        {
            // The format string goes through string.Format, so a literal brace must be written as
            // {{ or }}, or a FormatException is thrown.
            base.WriteVerbose(string.Format(format, args));
        }

        protected void WriteWarning([Localizable(false)] string format, params object[] args)
        {
            base.WriteWarning(string.Format(format, args));
        }

        /// <summary>
        /// The exception is traced first and then reported as a non-terminating error with its full
        /// type name as the ErrorId. The cmdlet keeps running.
        /// </summary>
        protected void WriteError(Exception ex)
        {
            Trace.WriteLine(ex);
            this.WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
        }

        /// <summary>
        /// Carries the result of one of the Get…ConfigData helpers: config file paths, and for
        /// instance targets, the matching instances.
        /// </summary>
        protected class ConfigData
        {
            public List<string> ConfigFiles { get; set; }
            public List<IFeatureInstance> FeatureInstances { get; set; }
        }
    }
}
