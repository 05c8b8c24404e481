/*
 * Removes the PNA redirect service from one IIS site as a PowerShell cmdlet. It looks up the
 * redirect feature for SiteId in the framework's root configuration and asks for confirmation
 * against that service's virtual path. It then hands the service to PnaRedirectInstaller to
 * delete. When the site has no redirect service, it writes a warning rather than an error. Any
 * exception is logged, traced and reported as a non-terminating error whose message wraps the
 * original one.
 */
namespace Obrotro.StoreFront.Stores.Pna.Cmdlets
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Properties;
    using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

    [CmdletDescription("Clear the default PNA store", "Clears the default PNA store hosted at the default PNA url, http://example.storefront.com/Obrotro/Store/PNAgent/config.xml.")]
    [CmdletExample(ExampleName = "Clear the default PNA store", ExampleCommand = "Clear-STFDefaultPnaStore", ExampleRemarks = "Clears the default PNA store.")]
    [CmdletRelatedCmdlets(typeof(EnableStorePna), typeof(DisableStorePna))]
    [Cmdlet(VerbsCommon.Clear, "STFDefaultPnaStore", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class ClearDefaultPnaStore : SDKCmdletBase
    {
        private const string Noun = "DefaultPnaStore";

        /// <summary>
        /// Gets or sets the IIS Site ID this cmdlet is operating on
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The IIS Site to clear the default Pna store from")]
        public long SiteId { get; set; }

        /// <summary>
        /// Created together with the cmdlet and passed to PnaRedirectInstaller for the removal.
        /// </summary>
        readonly IIISUtilities iisUtilities = new IISUtilities();

        /// <summary>
        /// Initializes a new instance of the ClearDefaultPnaStore class
        /// </summary>
        public ClearDefaultPnaStore()
        {
            // The constructor runs before parameter binding, so this site is only the fallback; a
            // -SiteId argument overwrites it.
            this.SiteId = FrameworkManagement.GetDefaultIISSiteID();
        }

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Only the first redirect feature found for the site is used.
                // AddPnaRedirectService does not create a second one on a site that already has
                // one.
                var pnaRedirect = this.FrameworkManagement.GetRootConfigBasedFeatures(new PnaRedirectServiceFactory(this.SiteId)).FirstOrDefault();

                if (pnaRedirect != null)
                {
                    PnaRedirectService pnaService = (PnaRedirectService)pnaRedirect;
        
                    // ConfirmImpact is High, so the default confirm preference prompts here. With
                    // -WhatIf or a declined prompt the method returns at once, and neither the
                    // removal nor the completion trace happens.
                    if (!this.ShouldProcess(pnaService.VirtualPath)) return;

                    PnaRedirectInstaller installer = new PnaRedirectInstaller(this.FrameworkManagement, this.iisUtilities);
                    installer.RemovePnaRedirectService(pnaService);
                }
                else
                {
                    // A missing redirect service is not treated as a failure, so the cmdlet still
                    // completes normally.
                    this.WriteWarning(Resources.ClearDefaultPnaNonExistsWarning);
                }

                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                LogException(exception, 6, 2854, false);

                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, exception));
                // The original exception is kept as the inner exception, and its type name becomes
                // the error id, so callers can still filter on it.
                WriteError(new ErrorRecord(new Exception(string.Format(Resources.ClearPnaError, exception.Message), exception), exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
