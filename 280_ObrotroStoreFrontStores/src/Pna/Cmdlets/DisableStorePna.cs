/*
 * Turns off PNA access for a store that is given on the pipeline or as the first argument. After
 * confirmation against the store's virtual path, it builds a StoreServiceInstaller. The installer
 * gets the management objects and IIS helpers of the install cmdlet base and removes PNA from that
 * store. The default PNA redirect service is not touched; ClearDefaultPnaStore removes that.
 * Failures are logged, traced and written as a non-terminating error that wraps the original
 * message.
 */
namespace Obrotro.StoreFront.Stores.Pna.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Properties;
    using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

    [CmdletDescription("Disable PNA (XenApp Services) for a Store", "Disable PNA (XenApp Services) for a Store so it cannot be accessed clients using the PNA protocol.")]
    [CmdletExample(ExampleName = "Disable PNA for the only Store", ExampleCommand = "$storeService = Get-STFStoreService\r\nDisable-STFStorePna -StoreService $storeService", ExampleRemarks = "Disables PNA for the only configured Store service.")]
    [CmdletRelatedCmdlets(typeof(EnableStorePna), typeof(ClearDefaultPnaStore))]
    [Cmdlet(VerbsLifecycle.Disable, "STFStorePna", SupportsShouldProcess=true, ConfirmImpact=ConfirmImpact.High)]
    public class DisableStorePna : SDKInstallCmdletBase
    {
        private const string Noun = "StorePna";

        /// <summary>
        /// Gets or sets the Store to disable PNA for
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "A Store that is configured to support PNA")]
        [ValidateNotNull]
        public StoreService StoreService
        {
            get;
            set;
        }

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // ConfirmImpact is High, so the default confirm preference prompts here.
                // Declining, or -WhatIf, skips both the removal and the completion trace.
                if (!this.ShouldProcess(this.StoreService.VirtualPath)) return;

                StoreServiceInstaller storeServiceInstaller = new StoreServiceInstaller(this.FrameworkManagement, this.CertificateManagement, this.SecurityGroupManagement, IisUtilities);

                storeServiceInstaller.RemovePnaFromStore(this.StoreService);

                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                LogException(exception, 6, 2854, false);

                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, exception));
                // Each failed pipeline record produces its own error record, and processing
                // continues with the next input store.
                WriteError(new ErrorRecord(new Exception(string.Format(Resources.DisablePnaError, exception.Message), exception), exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
