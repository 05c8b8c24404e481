/*
 * Implements Set-DSTraceLevel, which changes trace levels in one or more configuration files and
 * then restarts the related Windows services. ProcessRecord first picks a trace name and a
 * deferred ConfigData provider for the chosen parameter set. The provider runs only inside the
 * tracer scope and try block, so failures while gathering files are written as errors. The
 * validated file count and size, plus autoflush when the level is Verbose, are passed to
 * ConfigurationTraceUpdater for each file. Services are restarted after the file loop finishes.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tracing
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Sets the trace level for a Feature Instance.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetDSTraceLevel : DSTraceCmdletBase
    {
        private const string Noun = "DSTraceLevel";

        #region Cmdlet Parameters

        /// <summary>
        /// Each piped feature instance triggers its own ProcessRecord call, so several piped
        /// instances are updated and restarted one record at a time.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = SingleInstanceParameterSet)]
        [ValidateNotNullOrEmpty]
        public IFeatureInstance FeatureInstance
        {
            get; set;
        }

        /// <summary>
        /// All and AllUserFacingServices act only by selecting their parameter set, and their
        /// values are never read in ProcessRecord.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, ParameterSetName = AllInstancesParameterSet)]
        public SwitchParameter All
        {
            get; set;
        }

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, ParameterSetName = AllUserFacingServicesParameterSet)]
        public SwitchParameter AllUserFacingServices
        {
            get; set;
        }

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ConfigurationFileParameterSet)]
        [ValidateNotNullOrEmpty]
        public string ConfigFile
        {
            get; set;
        }

        /// <summary>
        /// With no ParameterSetName, TraceLevel is mandatory in every parameter set.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false)]
        public TraceLevel TraceLevel
        {
            get; 
            set;
        }

        /// <summary>
        /// Nullable so that an omitted value can be told apart from a supplied one, because
        /// GetValidFileSizeKb and GetValidFileCount log differently for each case.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = false)]
        public Nullable<int> FileSizeKb { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = false)]
        public Nullable<int> FileCount { get; set; }

        #endregion Cmdlet Parameters

        protected override void ProcessRecord()
        {
            System.Func<ConfigData> configDataProvider;
            string cmdletTraceName;

            // Setup parameter set specific context for trace configuration

            if (this.ParameterSetName.Equals(SingleInstanceParameterSet))
            {
                // Get configuration file details to work with for a single specified featureinstance
                cmdletTraceName = GetSingleInstanceTraceName(this.FeatureInstance);
                // The lambda captures this, so FeatureInstance is read when the provider runs
                // inside the tracer scope below.
                configDataProvider = () => GetFeatureInstanceConfigData(new[] { this.FeatureInstance });
            }
            else if (this.ParameterSetName.Equals(AllInstancesParameterSet))
            {
                // Get configuration file details to work with for all configured feature instances
                cmdletTraceName = GetAllInstancesTraceName();
                configDataProvider = GetAllInstancesConfigData;
            }
            else if (this.ParameterSetName.Equals(AllUserFacingServicesParameterSet))
            {
                // Get configuration file details to work with for all configured UFS instances
                cmdletTraceName = GetAllUserFacingServicesTraceName();
                configDataProvider = GetAllUserFacingServicesConfigData;
            }
            else if (this.ParameterSetName.Equals(ConfigurationFileParameterSet))
            {
                // Get configuration file details to work with for a specified config file and parameter
                if (!SafeFileExists(this.ConfigFile))
                {
                    // An unusable file ends this record with a warning only, before any tracer is
                    // created and without an error record.
                    this.WriteWarning("Missing or invalid configuration file specified: '{0}'.", this.ConfigFile);
                    return;
                }

                cmdletTraceName = GetConfigurationFileTraceName(this.ConfigFile);
                configDataProvider = () => GetConfigFileCmdletData(this.ConfigFile);
            }
            else
            {
                // Not a valid parameter set specified
                this.WriteWarning("No features or configuration files specified.");
                return;
            }

            // Validate that we should process cmdlet validated input parameters
            using (this.CreateCmdletTracer(cmdletTraceName))
            {
                try
                {
                    // Validate the specified trace file options
                    int fileCount = this.GetValidFileCount();
                    int fileSizeKb = this.GetValidFileSizeKb();
                    // Configure autoflush if required by the verbose trace level setting.
                    bool autoflush = TraceLevel.Verbose == this.TraceLevel;

                    // Execute the cmdlets function
                    var data = configDataProvider();
                    // Null paths are skipped without a message and missing files get a warning. A
                    // file whose update throws is reported through WriteError, and the loop goes
                    // on to the next file.
                    foreach (string configFile in data.ConfigFiles.WhereNotNull())
                    {
                        if (!SafeFileExists(configFile))
                        {
                            this.WriteWarning("Ignoring missing or invalid configuration file '{0}'", configFile);
                            continue;
                        }

                        try
                        {
                            ConfigurationTraceUpdater.SetConfigurationFileTraceLevel(configFile, this.TraceLevel, fileSizeKb, fileCount, autoflush);
                        }
                        catch (Exception e)
                        {
                            this.WriteError(e);
                        }
                    }

                    // Restart the feature instances' Windows services to pick up specified configuration changes.
                    RestartWindowsServices(data.FeatureInstances);
                }
                catch (Exception e)
                {
                    // Reached when validation, the provider or the restart throws. Files already
                    // updated before the exception stay changed.
                    this.WriteError(e);
                }
            }
        }

        private void RestartWindowsServices(IEnumerable<IFeatureInstance> featureInstances)
        {
            // A null collection counts as empty, and when no names are collected no restart is
            // attempted.
            var windowsServices = (featureInstances ?? Enumerable.Empty<IFeatureInstance>())
                .SelectIgnoringNulls(fi => fi.ReadOnlyData.GetOrDefault("WindowsServiceName")).ToList();
                
            // Restart the service to ensure the configuration updates are picked up.
            if (windowsServices.Count > 0)
            {
                this.WriteVerbose("Restarting Windows Services: {0}", IEnumerableExtensions.ToArrayString(windowsServices, ","));
                // Restart progress goes to verbose output, and each failing service produces a
                // warning instead of an error record.
                ServiceUtilities.RestartServices(windowsServices, msg => this.WriteVerbose(msg), (service, exception) => WriteWarning("Failed to Restart service '{0}' : {1}", service, exception));
            }
        }

        private int GetValidFileCount()
        {
            // A returned value that differs from a supplied FileCount is treated as out of range
            // and reported in a warning naming both numbers. An omitted value gets the helper's
            // choice with a verbose note.
            int fileCount = CircularTraceListener.GetValidFileCount(this.FileCount);

            if (this.FileCount.HasValue && fileCount != this.FileCount.Value)
            {
                // bad input, override
                this.WriteWarning("Supplied FileCount {0} outside valid range, using {1}.", this.FileCount, fileCount);
            }
            else if (!this.FileCount.HasValue)
            {
                this.WriteVerbose("Using default FileCount value: {0}.", fileCount);
            }

            return fileCount;
        }

        private int GetValidFileSizeKb()
        {
            // Follows the same pattern as GetValidFileCount, using the listener's maximum file
            // size rule.
            int fileSizeKb = CircularTraceListener.GetValidMaxFileSizeKb(this.FileSizeKb);

            if (this.FileSizeKb.HasValue && fileSizeKb != this.FileSizeKb.Value)
            {
                // bad input, override
                this.WriteWarning("Supplied FileSizeKB {0} outside valid range, using {1}.", this.FileSizeKb, fileSizeKb);
            }
            else if (!this.FileSizeKb.HasValue)
            {
                this.WriteVerbose("Using default FileSizeKB value: {0}.", fileSizeKb);
            }

            return fileSizeKb;
        }
    }
}
