/*
 * Provides the PowerShell cmdlets Add-DSPeerResolutionService and Remove-DSPeerResolutionService,
 * which create and delete the peer resolution feature instance through the framework controller
 * taken from DSRegistry. Add checks the event source options, looks up the feature class by a
 * fixed GUID and passes a map of string settings to the base class's CreateInstance. Remove
 * filters the controller's instances by that same class GUID and deletes the first match. Both
 * catch every exception and report it as a non-terminating error instead of letting it escape
 * ProcessRecord.
 */
namespace Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Cmdlets
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance;
    using Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    using ErrorCategory = System.Management.Automation.ErrorCategory;

    /// <summary>
    /// Holds the noun shared by both Cmdlet attributes, so the Add and Remove verbs stay paired on
    /// one command name.
    /// </summary>
    public static class PeerResolutionServiceCmdletConstants
    {
        public const string PeerResolutionServiceNoun = "DSPeerResolutionService";
    }

    [Cmdlet(VerbsCommon.Add, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
    public class AddDSPeerResolutionService : AddFeatureBase
    {
        /// <summary>
        /// Mandatory and positional, so it can be passed as the first bare argument; it is also the
        /// ShouldProcess target.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        public string Folder { get; set; }

        /// <summary>
        /// Exactly one of EventSource and UseDeliveryServicesEventSource must be given, because
        /// ProcessRecord rejects both together and rejects neither.
        /// </summary>
        [Parameter(Mandatory = false)]
        [ValidateNotNullOrEmpty]
        public string EventSource { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter UseDeliveryServicesEventSource { get; set; }

        [Parameter(Mandatory = false)]
        public SwitchParameter StartService { get; set; }

        protected override void ProcessRecord()
        {
            // Confirmation runs before the tracer is created, so a declined -Confirm or a -WhatIf
            // run returns without tracing or touching the framework.
            if (!ShouldProcess(Folder))
            {
                return;
            }

            using (CreateCmdletTracer())
            {
                try
                {
                    if (EventSource != null && UseDeliveryServicesEventSource)
                    {
                        WriteWarning(Resources.BothEventSourceOptions);
                        // Thrown inside the try, so the catch below turns it into a
                        // non-terminating error, after a second, generic failure warning.
                        throw new InvalidCmdletParametersException(Resources.BothEventSourceOptions, new[] { "EventSource", "UseDeliveryServicesEventSource" });
                    }

                    if (EventSource == null && !UseDeliveryServicesEventSource)
                    {
                        WriteWarning(Resources.MissingEventSourceOptions);
                        throw new InvalidCmdletParametersException(Resources.MissingEventSourceOptions, new[] { "EventSource", "UseDeliveryServicesEventSource" });
                    }

                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    var featureClassGuid = new Guid("030DE786-4C97-4DD1-A03A-DCEF2BB58E8C");
                    // The null check turns an unregistered class into a
                    // FeatureClassNotFoundException that carries the GUID that was looked up.
                    FeatureClass peerResolutionClass = frameworkController.GetClass(featureClassGuid);
                    if (peerResolutionClass == null)
                    {
                        throw new FeatureClassNotFoundException(featureClassGuid);
                    }

                    // Switches become "True" or "False" through bool.ToString. When
                    // UseDeliveryServicesEventSource is set, EventSource is null and is stored as
                    // a null value, which Dictionary allows.
                    var configMap = new Dictionary<string, string>
                    {
                        { "DeployFolder", Folder },
                        { "CreateDefaultEventSource", UseDeliveryServicesEventSource.ToBool().ToString() },
                        { "EventSource", EventSource },
                        { "StartService", StartService.ToBool().ToString() }
                    };

                    var serviceConfigurationProperties = new Dictionary<string, string>
                    {
                        { "WindowsServiceName", "Obrotro Peer Resolution Service" }
                    };

                    IFeatureInstance instance = CreateInstance(peerResolutionClass, (IFeatureInstance)null, configMap, serviceConfigurationProperties);

                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    WriteObject(instance);
                }
                catch (Exception e)
                {
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // Reporting through WriteError with the exception type name as the error id
                    // leaves the pipeline running rather than terminating it.
                    var errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }
    }

    [Cmdlet(VerbsCommon.Remove, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = true)]
    public class RemoveDSPeerResolutionService : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            // Here the tracer starts before confirmation, unlike Add, because the ShouldProcess
            // target path is known only after the instance is found.
            using (new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this))
            {
                Trace.WriteLine(string.Format("{0}-{1} called", VerbsCommon.Remove, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun));

                try
                {
                    Trace.WriteLine("Getting framework controller...");
                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    Trace.WriteLine("Got framework controller.");

                    var classId = new Guid("030DE786-4C97-4DD1-A03A-DCEF2BB58E8C");
                    Trace.WriteLine("Searching for peer resolution instance");
                    // Matches ClassType against the same class GUID that Add uses. The list is a
                    // snapshot, so Count and indexing see a fixed set of instances.
                    List<IFeatureInstance> featureInstances = new List<IFeatureInstance>(frameworkController.FeatureInstances.Where(testInstance => (testInstance.ClassType == classId)));
                    Trace.WriteLine(string.Format("Finished searching for peer resolution instances found: {0}", featureInstances.Count));
                    if (featureInstances.Count == 0)
                    {
                        Trace.WriteLine(string.Format("{0}-{1} could not find instance", VerbsCommon.Remove, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun));
                        // An empty result is raised as an exception so that it goes through the
                        // general catch and is reported as a removal failure.
                        throw new FeatureInstanceNotFoundException();
                    }

                    // Only the first match is removed. If it is not a
                    // PeerResolutionFeatureInstance, the cast throws InvalidCastException, which
                    // the general catch reports.
                    var instance = (PeerResolutionFeatureInstance)featureInstances[0];

                    if (!ShouldProcess(instance.Path))
                    {
                        return;
                    }

                    Trace.WriteLine(string.Format("{0}-{1} Deleting Instance...", VerbsCommon.Remove, PeerResolutionServiceCmdletConstants.PeerResolutionServiceNoun));
                    frameworkController.DeleteInstance(instance.Id, true);

                    WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException e)
                {
                    // This catch must stay above the general one, because C# rejects a catch that
                    // comes after a broader catch already covering it.
                    Trace.WriteLine(e.ToString());

                    // The timeout is shown in seconds, so a 30-second TimeSpan puts 30 into the
                    // message.
                    string message = string.Format(Resources.CouldNotShutDownServiceInTimePeriod, e.Timeout.TotalSeconds);
                    
                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    WriteWarning(message);

                    var errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());

                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    var errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(errorRecord);
                }
            }
        }
    }
}
