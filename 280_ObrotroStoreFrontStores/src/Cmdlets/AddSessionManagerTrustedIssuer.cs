/*
 * Adds one session manager trusted issuer, built beforehand by the caller, to a store service's
 * session manager settings and saves the store. PowerShell binds StoreService from the pipeline
 * and the issuer by position or name, then calls ProcessRecord once per piped store. Piping
 * several stores therefore adds the same issuer object to each store and saves each in turn. Any
 * exception from the add or the save is logged, traced and written as a non-terminating error, so
 * the pipeline goes on with the next store.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Stores.Properties;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFrontConfiguration.Model;
using Obrotro.StoreFront.Model.SessionManager;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    [CmdletDescription(
       "Add a session manager trusted issuer to a store.",
       "Adds a trusted issuer with a certificate thumbprint to indicate that SAML requests originating from a session manager that are signed by the certificate are to be trusted."
        )]
    [CmdletExample(
       ExampleName = "Add a session manager trusted issuer to a store service.",
       ExampleCommand = @"$storeService = Get-STFStoreService
$trustedIssuer = New-STFSessionManagerTrustedIssuer -Thumbprint '9ca5d6dbc06fc48cb0115d337c7b030aba56a835' -Name 'test issuer'
Add-STFSessionManagerTrustedIssuer -StoreService $storeService -SessionManagerTrustedIssuer $trustedIssuer",
       ExampleRemarks = "Add a session manager trusted issuer to a store service."
        )]
    [CmdletRelatedCmdlets(
        typeof(RemoveSessionManagerTrustedIssuer),
        typeof(NewSessionManagerTrustedIssuer),
        typeof(GetStoreService)
        )]
    [Cmdlet(VerbsCommon.Add, "STFSessionManagerTrustedIssuer")]
    public class AddSessionManagerTrustedIssuer : SDKCmdletBase
    {
        public const string Noun = "SessionManagerTrustedIssuer";

        /// <summary>
        /// The InputObject alias lets callers pass the store as -InputObject as well as
        /// -StoreService.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The store service that this session manager trusted issuer will be added to")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The session manager trusted issuer object that is to be added to the store")]
        [ValidateNotNullOrEmpty]
        public SessionManagerTrustedIssuer SessionManagerTrustedIssuer { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // The issuer goes into the collection held by the store object in memory, and
                // nothing is persisted until Save on the next line; if Save throws, the in-memory
                // add remains on the object.
                StoreService.SessionManagerSettings.SessionManagerTrustedIssuers.Add(this.SessionManagerTrustedIssuer);
                StoreService.Save();
            }
            catch (Exception ex)
            {
                LogException(ex, 11, 2854, false);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                // The exception's full type name becomes the error id, so callers can filter the
                // reported errors by exception type.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
