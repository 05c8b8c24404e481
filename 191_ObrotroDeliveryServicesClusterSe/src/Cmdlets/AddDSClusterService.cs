/*
 * Implements Add-DSClusterService, which installs the cluster service feature. It looks up the
 * feature class by a fixed GUID in the framework controller and creates an instance from the
 * cmdlet parameters plus a fixed Windows service name. It writes the new instance to the pipeline.
 * Any failure is reported as a warning plus an error record instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.DeliveryServices.ClusterService.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.ClusterService.Installer.Cmdlets
{
    /// <summary>
    /// Cmdlet to add an install of the Cluster Service feature type
    /// </summary>
	[Cmdlet(VerbsCommon.Add, @"DSClusterService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSClusterService : AddFeatureBase
    {
        /// <summary>
        /// Backing field for Folder; it is passed as the DeployFolder property when the instance is
        /// created.
        /// </summary>
        protected string folder;

        #region Cmdlet Parameter Definitions
        #region Manadatory Parameters
        /// <summary>
        /// Folder where feature resides.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, HelpMessageBaseName = @"Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources", HelpMessageResourceId = "FolderParameter")]
        [ValidateNotNullOrEmpty()]
        public string Folder
        {
            get { return folder; }
            set
            {
                folder = value;
            }
        }
        #endregion
        #region Optional Parameters
        /// <summary>
        /// Gets or sets the event source.
        /// </summary>
        /// <value>The event source.</value>
        [Parameter(Mandatory = false, HelpMessageBaseName = @"Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources", HelpMessageResourceId = "EventSourceParameter")]
        [ValidateNotNullOrEmpty()]
        public string EventSource { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [start service].
        /// </summary>
        /// <value><c>true</c> if [start service]; otherwise, <c>false</c>.</value>
        [Parameter(Mandatory = false, HelpMessageBaseName = @"Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources", HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService { get; set; }

        #endregion
        #endregion


        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The confirmation check runs before the tracer is created, so a declined or -WhatIf
            // run leaves no trace output.
            if (!ShouldProcess(Folder))
            {
                return;
            }
            using (CreateCmdletTracer())
            {
                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    // This class id must match the one RemoveDSClusterService uses to find
                    // installed instances.
                    var clsType = new Guid("26195210-67DA-430A-AD9B-BFBE07BC1789");
                    var featureClass = controller.GetClass(clsType);

                    if (featureClass == null)
                    {
                        // The throw is caught below and reported like any other failure.
                        throw new FeatureClassNotFoundException(clsType);
                    }

                    // EventSource is null when that parameter is omitted. StartService becomes
                    // "True" or "False", because bool.ToString is used.
                    var settableProperties = new Dictionary<string, string>
                        {
                            {"DeployFolder", Folder},
                            {"EventSource", EventSource},
                            {"StartService", StartService.ToBool().ToString()},
                        };

                    // These values are passed to CreateInstance apart from the parameter-driven
                    // ones, so callers cannot override the service name.
                    var readonlyProperties = new Dictionary<string, string>
                        {
                            {"WindowsServiceName", "ObrotroClusterService"}
                        };

                    // The direct cast throws InvalidCastException if CreateInstance returns
                    // another type, and the catch below handles it.
                    var instance = (ClusterServiceFeatureInstance)CreateInstance(featureClass, null, settableProperties, readonlyProperties);
                    // Every successful add waits five seconds before it reports success and
                    // returns the instance.
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(5));
                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    WriteObject(instance);
                }
                catch (Exception ex)
                {
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // For example, activity is "Add-DSClusterService" and errorId is
                    // "Add-DSClusterService, System.InvalidCastException".
                    var activity = string.Format("{0}-{1}", VerbsCommon.Add, ClusterService.ClusterServiceNoun);
                    var errorId = string.Format("{0}, {1}", activity, ex.GetType().FullName);
                    var error = new ErrorRecord(ex, errorId, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }
    }
}
