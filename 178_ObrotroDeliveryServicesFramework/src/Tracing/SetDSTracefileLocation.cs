/*
 * Implements Set-DSTracefileLocation, which points one shared trace listener in a single
 * configuration file at a new output location. ProcessRecord takes the file either from a feature
 * instance or directly from ConfigFile, and defers that lookup into the tracer scope. It then
 * passes the file, listener name and location to ConfigurationTraceUpdater. Unlike
 * Set-DSTraceLevel, this command restarts no services.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tracing
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

    [Cmdlet(VerbsCommon.Set, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetDSTracefileLocation : DSTraceCmdletBase
    {
        private const string Noun = "DSTracefileLocation";

        #region Cmdlet Parameters

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = SingleInstanceParameterSet)]
        [ValidateNotNullOrEmpty]
        public IFeatureInstance FeatureInstance
        {
            get; set;
        }

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ConfigurationFileParameterSet)]
        [ValidateNotNullOrEmpty]
        public string ConfigFile
        {
            get; set;
        }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false)]
        [ValidateNotNullOrEmpty]
        public string Location
        {
            get; set;
        }

        /// <summary>
        /// When supplied, the name may not be empty, since the updater throws on an empty listener
        /// name.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false)]
        [ValidateNotNullOrEmpty]
        public string ListenerName
        {
            get; set;
        }

        #endregion Cmdlet Parameters

        protected override void ProcessRecord()
        {
            System.Func<string> configFileDataProvider;
            string cmdletTraceName;

            // Setup parameter set specific context for trace configuration
            if (this.ParameterSetName.Equals(SingleInstanceParameterSet))
            {
                // Get configuration file details to work with for a specified featureinstance
                cmdletTraceName = GetSingleInstanceTraceName(this.FeatureInstance);
                // Evaluated later inside the try block, so an exception while resolving the
                // instance's file is reported through WriteError.
                configFileDataProvider = () => GetFeatureInstanceConfigFile(this.FeatureInstance);
            }
            else if (this.ParameterSetName.Equals(ConfigurationFileParameterSet))
            {
                // Get configuration file details to work with for a specified config file and parameter
                if (!SafeFileExists(this.ConfigFile))
                {
                    // Stops this record with a warning before any tracer is created.
                    this.WriteWarning("Missing or invalid configuration file specified: '{0}'.", this.ConfigFile);
                    return;
                }

                cmdletTraceName = GetConfigurationFileTraceName(this.ConfigFile);
                configFileDataProvider = () => this.ConfigFile;
            }
            else
            {
                // Not a valid parameter set specified
                this.WriteWarning("No feature or configuration file specified.");
                return;
            }

            // Validate that we should process cmdlet validated input parameters
            using (this.CreateCmdletTracer(cmdletTraceName))
            {
                try
                {
                    // Execute the cmdlets function
                    var configFile = configFileDataProvider();

                    // When the provider yields null, the record ends with no warning and no
                    // change.
                    if (null != configFile)
                    {
                        if (!SafeFileExists(configFile))
                        {
                            this.WriteWarning("Ignoring missing or invalid configuration file '{0}'", configFile);
                        }
                        else
                        {
                            // A null ListenerName reaches the updater, which then uses
                            // obrotroTraceListener.
                            TraceLine("Set listener {1} to {2} in file {0}", configFile, this.ListenerName, this.Location);
                            // A listener name that is missing from sharedListeners leaves the
                            // content unchanged, but the updater still rewrites and reformats the
                            // file.
                            ConfigurationTraceUpdater.SetConfigurationFileTraceLocation(configFile, this.ListenerName, this.Location);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors from the updater, including its out-of-range check on the listener
                    // name, are reported here and do not stop later piped records.
                    this.WriteError(e);
                }
            }
        }
    }
}
