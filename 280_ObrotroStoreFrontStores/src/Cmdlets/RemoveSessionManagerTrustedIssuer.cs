/*
 * Removes a session manager trusted issuer from a Store and saves the Store. ProcessRecord removes
 * the given issuer from StoreService.SessionManagerSettings.SessionManagerTrustedIssuers and then
 * calls StoreService.Save. The issuer is normally taken from that same collection, as in the
 * example. ShouldProcess is not used, so the change is made without any confirmation prompt.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Logging.Commands;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.SessionManager;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    ///    Remove a session manager trusted issuer.
    /// </summary>
    /// <example>   
    ///     <code>
    /// PS&gt; $store = Get-STFStoreService
    /// PS&gt; $trustedIssuer = $store.SessionManagerSettings.SessionManagerTrustedIssuers | Where-Object {$_.Name -eq 'test issuer'}
    /// PS&gt; Remove-STFSessionManagerTrustedIssuer -StoreService $store -SessionManagerTrustedIssuer $trustedIssuer
    /// </code>
    ///     <para>
    ///         Remove a session manager trusted issuer from a store.
    ///     </para>
    /// </example>
    [CmdletDescription("Removes a session manager trusted issuer object from a store.",
        "SessionManagerTrustedIssuers are used to indicate that SAML assertions originating from a session manager are to be trusted if they are signed by the certificate in the trusted issuer.")]
    [CmdletExample(ExampleName = "Remove a session manager trusted issuer from a store.",
     ExampleRemarks = "Remove a session manager trusted issuer from a store.",
     ExampleCommand = "$storeService = Get-STFStoreService\r\n$trustedIssuer = $storeService.SessionManagerSettings.SessionManagerTrustedIssuers | Where-Object {$_.Name -eq 'test issuer'}\r\nRemove-STFSessionManagerTrustedIssuer -StoreService $storeService -SessionManagerTrustedIssuer $trustedIssuer")]
    [CmdletRelatedCmdlets(typeof(AddSessionManagerTrustedIssuer),typeof(NewSessionManagerTrustedIssuer),typeof(GetStoreService))]
    [Cmdlet(VerbsCommon.Remove, "STFSessionManagerTrustedIssuer")]
    public class RemoveSessionManagerTrustedIssuer : SDKCmdletBase
    {
        public const string Noun = "SessionManagerTrustedIssuer";

        /// <summary>
        /// Bound from the pipeline, also by the InputObject alias, so piping Get-STFStoreService
        /// output works. One removal and one save happen per piped Store.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The store service that this session manager trusted issuer will be removed from")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// The issuer object is matched against the Store's collection by that collection's Remove,
        /// so an issuer taken from the Store itself is the dependable input.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The session manager trusted issuer object that is to be added to the store")]
        [ValidateNotNullOrEmpty]
        public SessionManagerTrustedIssuer SessionManagerTrustedIssuer { get; set; }

        #region cmdlet processing methods     
        protected override void ProcessRecord()
        {
            try
            {
                // Save runs after this whether or not an entry was actually removed.
                StoreService.SessionManagerSettings.SessionManagerTrustedIssuers.Remove(SessionManagerTrustedIssuer);
                // Persists the Store's whole configuration, including any other unsaved changes on
                // the StoreService object.
                StoreService.Save();
            }
            catch (Exception e)
            {
                LogException(e, CmdletConstants.SessionManager, CmdletConstants.StoreFrontCategory, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));

                // The exception goes out unwrapped after being logged and traced.
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion
    }
}
