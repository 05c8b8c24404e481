/*
 * Provides the PowerShell command that installs the credential wallet as a framework feature
 * instance. After the ShouldProcess check passes, it gets the framework controller from the
 * registry and looks up the feature class by a fixed id. It then turns the parameters into two
 * string dictionaries and hands them to the base class's CreateInstance, writing the new instance
 * to the pipeline. Any failure during lookup or creation is caught and reported as a warning plus
 * a non-terminating error record.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CredentialWallet.FeatureInstance;
    using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Install;

    /// <summary>
    /// SupportsShouldProcess enables -WhatIf and -Confirm, which the check in ProcessRecord
    /// honours; Low impact means PowerShell does not prompt unless $ConfirmPreference is Low.
    /// </summary>
    [Cmdlet("Add", CredentialWalletCmdletConstants.CREDENTIAL_WALLET_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSCredentialWallet : AddFeatureBase
    {
        /// <summary>
        /// Stored under the DeployFolder key. Empty or null values are rejected before
        /// ProcessRecord runs.
        /// </summary>
        [Parameter(
            Position = 0,
            Mandatory = true,
            HelpMessageBaseName = "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources",
            HelpMessageResourceId = "FolderParameter")]
        [ValidateNotNullOrEmpty]
        public string Folder { get; set; }

        /// <summary>
        /// This is a mandatory bool rather than a switch, so callers must pass true or false
        /// explicitly, as in -Cluster $false.
        /// </summary>
        [Parameter(
            Mandatory = true,
            HelpMessageBaseName = "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources",
            HelpMessageResourceId = "ClusterParameter")]
        public bool Cluster { get; set; }

        /// <summary>
        /// When omitted, the EventSource entry is still added, with a null value.
        /// </summary>
        [Parameter(
            Mandatory = false,
            HelpMessageBaseName = "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources",
            HelpMessageResourceId = "EventSourceParameter")]
        [ValidateNotNullOrEmpty]
        public string EventSource { get; set; }

        /// <summary>
        /// The switch becomes "True" or "False" through ToBool().ToString().
        /// </summary>
        [Parameter(
            Mandatory = false,
            HelpMessageBaseName = "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources",
            HelpMessageResourceId = "StartServiceParameter")]
        public SwitchParameter StartService { get; set; }

        protected override void ProcessRecord()
        {
            // With -WhatIf this returns false, so nothing is looked up, traced or created.
            if (!ShouldProcess(this.Folder))
            {
                return;
            }

            // The tracer is disposed when the block exits, including on the early-free path
            // through catch.
            using (this.CreateCmdletTracer())
            {
                try
                {
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    // The same literal is used by the remove command to find the installed
                    // instance, so the two must stay equal.
                    var featureClassId = new Guid("dc573003-ee17-4775-a175-39b894536d35");
                    var featureClass = frameworkController.GetClass(featureClassId);

                    // Thrown inside the try, so it ends up as an error record rather than stopping
                    // the pipeline.
                    if (featureClass == null)
                    {
                        throw new Framework.Feature.Exceptions.FeatureClassNotFoundException(featureClassId);
                    }

                    var instanceProperties = new System.Collections.Generic.Dictionary<string, string> { { "DeployFolder", this.Folder }, { "EventSource", this.EventSource }, { "StartService", this.StartService.ToBool().ToString() }, { "Cluster", this.Cluster.ToString() } };

                    var properties = new System.Collections.Generic.Dictionary<string, string> { { "WindowsServiceName", "ObrotroCredentialWallet" } };

                    // If the base class returns another type, the cast throws
                    // InvalidCastException, which the catch below reports.
                    var credentialWalletFeatureInstance = (CredentialWalletFeatureInstance)this.CreateInstance(
                        featureClass,
                        null,
                        instanceProperties,
                        properties);

                    this.WriteVerbose(FrameworkStepsResources.AdditionSuccess);

                    this.WriteObject(credentialWalletFeatureInstance);
                }
                catch (Exception exception)
                {
                    this.WriteWarning(FrameworkStepsResources.AdditionFailure);
                    // The error id is the exception's full type name, so callers can filter errors
                    // by it.
                    var record = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(record);
                }
            }
        }
    }
}
