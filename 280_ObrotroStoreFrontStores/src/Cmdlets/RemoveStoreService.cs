/*
 * Removes a Store service together with its linked Receiver for Web sites. ProcessRecord confirms
 * the Store removal first. It then looks up the linked receivers through StoreManagement and, if
 * any exist, asks for a second confirmation that names them. Only then does it hand the Store and
 * the receiver list to StoreServiceInstaller for removal. The whole run is wrapped in a cmdlet
 * tracer, and failures become a non-terminating error whose message includes the original message.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Logging.Commands;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using System.Management.Automation;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    ///    Removes a Store service.
    /// </summary>
    /// <example>   
    ///     <code>
    /// PS&gt; $StoreService = Get-STFStoreService
    /// PS&gt; Remove-STFStoreService $StoreService -Force
    /// </code>
    ///     <para>
    ///         Shuts down and removes the store with any associated Receiver for Web sites.
    ///     </para>
    /// </example>
    [CmdletDescription("Remove a Store service",
        "Removes a Store service, any Receiver for Web sites and if no other Stores are using it the associated Authentication service.")]
    [CmdletExample(ExampleName = "Remove Store service",
        ExampleRemarks = "Remove the only Store including any associated Receiver for Web sites.",
        ExampleCommand = "$storeService = Get-STFStoreService\r\nRemove-STFStoreService $storeService -Force")]
    [CmdletRelatedCmdlets(typeof(AddStoreService),typeof(SetStoreService))]
    [Cmdlet(VerbsCommon.Remove, "STFStoreService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveStoreService : SDKInstallCmdletBase
    {
        private const string Noun = "StoreService";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service to remove")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService {get; set;}

        #region cmdlet processing methods     
        protected override void ProcessRecord()
        {            
            // The tracer is disposed when the using block ends, including on the early returns
            // after a declined confirmation.
            using (CreateCmdletTracer(CmdletName))
            {
                try
                {
                    // ConfirmImpact is High, so this prompts under the default confirm preference;
                    // declining leaves everything in place.
                    if (!ShouldProcess(this.StoreService.ToString()))
                    {
                        return;
                    }

                    var storeManagement = new StoreManagement(FrameworkManagement);
                    // Materialised once with ToList so that the count, the warning text and the
                    // installer all see the same receivers.
                    var receiversForStore = storeManagement.GetStoreWebReceiverServices(StoreService, IisUtilities).ToList();

                    if (receiversForStore.Any())
                    {
                        WriteDebug(string.Format("Found {0} linked Receiver for Web Services", receiversForStore.Count));
                        // A second ShouldProcess, shown only when receivers exist. Its text lists
                        // the receivers joined by commas, so the user sees which sites will also
                        // be removed before agreeing.
                        if (!ShouldProcess(string.Format(Properties.Resources.StoreReceiverExistsWarning, receiversForStore.ToArrayString(",")), Properties.Resources.StoreReceiverExistsCaption))
                        {
                            return;
                        }
                    }
                    
                    var storeServiceInstaller = new StoreServiceInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement, IisUtilities);
                    // The installer receives the already-found receivers rather than looking them
                    // up again, so what the user confirmed is what gets removed.
                    storeServiceInstaller.RemoveStoreService(StoreService, receiversForStore);                    
                }
                catch (Exception e)
                {
                    LogException(e, CmdletConstants.StoreService, CmdletConstants.StoreFrontCategory, false);
                    TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                    // The resource message is formatted with e.Message, and the original exception
                    // is kept as the inner exception.
                    WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.RemoveStoreError, e.Message), e), e.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
        #endregion      
    }
}
