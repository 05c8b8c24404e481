/*
 * Registers a new Configuration Replication feature instance with the framework controller that
 * DSRegistry exposes. ProcessRecord confirms against the Folder value and looks up the feature
 * class by a fixed GUID. It then builds a settings dictionary from the three cmdlet parameters and
 * a parameters dictionary holding the Windows service name, and hands both to the inherited
 * CreateInstance. On success the created instance is written to the pipeline. Any exception,
 * including a missing class, becomes a warning plus a non-terminating error, so the pipeline keeps
 * running.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Threading;

    using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    /// Adds a new Configuration Replication instance to the given Framework Controller
    /// </summary>
    [Cmdlet(VerbsCommon.Add, ConfigurationReplication.ConfigurationReplicationNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSConfigurationReplication : AddFeatureBase
    {
        /// <summary>
        /// The Folder parameter.
        /// </summary>
        protected string folder;

        /// <summary>
        /// Gets or sets the Folder parameter that holds the credentials for access to Configuration Replication
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources", HelpMessageResourceId = "FolderParameter")]
        [ValidateNotNullOrEmpty()]
        public string Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        /// <summary>
        /// Gets or sets the Event Source to use for event logging
        /// </summary>
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources", HelpMessageResourceId = "EventSourceParameter")]
        [ValidateNotNullOrEmpty()]
        public string EventSource { get; set; }

        /// <summary>
        /// Gets or sets the flag to start the service after installation (defaults to false if not specified)
        /// </summary>
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources", HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService { get; set; }

        /// <summary>
        /// The ProcessRecord method
        /// </summary>
        protected override void ProcessRecord()
        {
            // Under -WhatIf or a declined prompt nothing is traced or created; the folder path is
            // the target named in the prompt.
            if (!this.ShouldProcess(this.Folder))
            {
                return;
            }

            // The tracer is disposed when this block exits, including after the catch has written
            // its error.
            using (this.CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
                    // Remove-DSConfigurationReplication searches for instances by this same GUID,
                    // so the two values must stay equal.
                    Guid classId = new Guid("E6BB3590-D9BD-4e76-8D4D-A340A8635413");
                    FeatureClass crClass = controller.GetClass(classId);
                    // A null class means the controller has no such class; throwing sends control
                    // to the catch below, so the caller gets an error record rather than an
                    // exception.
                    if (crClass == null)
                    {
                        throw new FeatureClassNotFoundException(classId);
                    }

                    // EventSource is stored as null when the optional parameter is omitted;
                    // StartService becomes "True" or "False" through bool.ToString.
                    Dictionary<string, string> settings = new Dictionary<string, string>
                    {
                        {"DeployFolder", this.Folder},
                        {"EventSource", this.EventSource},
                        {"StartService", StartService.ToBool().ToString()}
                    };

                    Dictionary<string, string> parameters = new Dictionary<string, string>
                    {
                        {"WindowsServiceName", "ObrotroConfigurationReplication"}
                    };

                    // The hard cast throws InvalidCastException if CreateInstance returns another
                    // type, and that is reported through the catch like any other failure.
                    ConfigurationReplicationFeatureInstance instance = (ConfigurationReplicationFeatureInstance)this.CreateInstance(crClass, null, settings, parameters);

                    // Blocks for five seconds after creation, so the success message and the
                    // instance appear only after this pause.
                    Thread.Sleep((int)TimeSpan.FromSeconds(5).TotalMilliseconds);

                    this.WriteVerbose(FrameworkStepsResources.AdditionSuccess);

                    this.WriteObject(instance);
                }
                catch (Exception e)
                {
                    this.WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // For example, an InvalidCastException gives the ID
                    // "Add-DSConfigurationReplication, System.InvalidCastException".
                    string errorId = string.Format("{0}-{1}", "Add", ConfigurationReplication.ConfigurationReplicationNoun);
                    var error = new ErrorRecord(e, string.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);
                    this.WriteError(error);
                }
            }
        }
    }
}
