/*
 * Adds the protocol transition feature instance from PowerShell, using the framework controller
 * held by the registry. ProcessRecord first asks for confirmation on Folder. Inside a tracer it
 * then looks up the feature class by a fixed Guid and builds string argument dictionaries from the
 * cmdlet parameters plus a default Windows service name. It passes them to the inherited
 * CreateInstance and writes the new instance to the pipeline. Any exception becomes a warning and
 * a non-terminating error, so the cmdlet reports failure without throwing.
 */
namespace Obrotro.DeliveryServices.ProtocolTransitionService.Installer.Cmdlets
{
    #region References

    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using Framework.Deployment.Cmdlets;
    using Framework.Deployment.Steps.Properties;
    using Framework.Feature.Exceptions;
    using Framework.Feature.Interfaces;
    using Framework.Install;
    using Framework.Interfaces;
    using Resources = ProtocolTransitionService.Installer.Properties.Resources;

    #endregion

    /// <summary>
    ///   This class defines a new cmdlet to add a protocol transition service.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, "DSProtocolTransitionService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSProtocolTransitionService : AddFeatureBase
    {
        #region Public

        #region Parameters

        /// <summary>
        ///   The property details the deployment folder for the instance being created
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, HelpMessageBaseName = "Obrotro.DeliveryServices.Features.ProtocolTransitionService.Installer.Properties.Resources"
            , HelpMessageResourceId = "FolderParameter"), ValidateNotNullOrEmpty]
        public string Folder { get; set; }

        /// <summary>
        ///   The property details the event source that the instance should be registered against
        /// </summary>
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.Features.ProtocolTransitionService.Installer.Properties.Resources"
            , HelpMessageResourceId = "EventSourceParameter"), ValidateNotNullOrEmpty]
        public string EventSource { get; set; }

        /// <summary>
        /// This switch parameter instructs the creation process to start the service when it has finished
        /// </summary>
        [Parameter(Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.Features.ProtocolTransitionService.Installer.Properties.Resources"
            , HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService { get; set; }

        #endregion

        #region Overrides

        /// <summary>
        /// This cmdlets performs the actual creation of an instance
        /// </summary>
        protected override void ProcessRecord()
        {
            // With -WhatIf or a declined prompt nothing is created; Folder is the target text
            // shown in the confirmation message.
            if (!ShouldProcess(Folder))
            {
                return;
            }

            // The tracer is disposed when this block ends, including after an exception has been
            // caught below.
            using (CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    var ptFeatureClassId = new Guid(Constants.ProtocolTransitionClassId);
                    var featureClass = frameworkController.GetClass(ptFeatureClassId);
                    // A null class means the controller has no class with this Guid; throwing
                    // sends it to the catch below so it is reported like any other failure.
                    if (featureClass == null)
                    {
                        throw new FeatureClassNotFoundException(ptFeatureClassId);
                    }

                    // All values are strings, so the switch becomes "True" or "False". EventSource
                    // is null here when the optional parameter is omitted, because
                    // ValidateNotNullOrEmpty only checks values that are actually supplied.
                    var dictionaryArguments = new Dictionary<string, string>
                                                  {
                                                      {Constants.DeployFolderKey, Folder},
                                                      {Constants.EventSourceKey, EventSource},
                                                      {Constants.StartServiceKey, StartService.ToBool().ToString()}
                                                  };

                    // The service name comes from Constants rather than from a parameter, so the
                    // caller cannot choose it.
                    var dictionaryDefaultArguments = new Dictionary<string, string>
                                                         {
                                                             {"WindowsServiceName", Constants.WindowsServiceName}
                                                         };

                    // CreateInstance, inherited from AddFeatureBase, receives the class and both
                    // dictionaries; the instance it returns is what this cmdlet emits.
                    IFeatureInstance featureClassInstance = CreateInstance(featureClass, null, dictionaryArguments, dictionaryDefaultArguments);
                    WriteVerbose(FrameworkStepsResources.AdditionSuccess);
                    WriteObject(featureClassInstance);
                }
                catch (System.Exception ex)
                {
                    // Every exception, including FeatureClassNotFoundException from above, ends
                    // here. It is written as a warning plus an error record whose id is the
                    // exception's full type name, so the pipeline keeps running.
                    WriteWarning(FrameworkStepsResources.AdditionFailure);
                    var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }
        #endregion

        #endregion
    }
}
