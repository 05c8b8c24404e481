/*
 * Builds an in-memory SessionManagerTrustedIssuer from a name, a certificate thumbprint and an
 * optional tenant Id, and writes it to the output. Nothing is attached to any Store or saved here.
 * Per the example, the object is passed to Add-STFSessionManagerTrustedIssuer to persist it.
 * Because every input is a plain parameter rather than pipeline input, ProcessRecord runs once per
 * invocation.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.SessionManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.DeliveryServices.Logging.Commands;

namespace Obrotro.StoreFront.Stores.Cmdlets
{     
    /// <summary>
    ///     Create a SessionManagerTrustedIssuer object
    /// </summary>
    /// <example>    
    ///     <code>
    /// PS&gt; $store = Get-STFStoreService
    /// PS&gt; $trustedIssuer = New-STFSessionManagerTrustedIssuer -Thumbprint '9ca5d6dbc06fc48cb0115d337c7b030aba56a835' -Name 'test issuer'
    /// PS&gt; Add-STFSessionManagerTrustedIssuer -StoreService $store -SessionManagerTrustedIssuer $trustedIssuer
    /// </code>
    ///     <para>
    ///         Add a session manager trusted issuer to a store service.
    ///     </para>
    /// </example>   
    [CmdletDescription("Create a new in memory SessionManagerTrustedIssuer object that represents a trusted signer of session manager assertions.",
        "SessionManagerTrustedIssuers are added to the store configuration.")]
    [CmdletExample(ExampleName = "Add a session manager trusted issuer to a store service.",
    ExampleRemarks = "Add a session manager trusted issuer to a store service.",
    ExampleCommand = "$storeService = Get-STFStoreService\r\n$trustedIssuer = New-STFSessionManagerTrustedIssuer -Thumbprint '9ca5d6dbc06fc48cb0115d337c7b030aba56a835' -Name 'test issuer'\r\nAdd-STFSessionManagerTrustedIssuer -StoreService $storeService -SessionManagerTrustedIssuer $trustedIssuer")]
    [CmdletRelatedCmdlets(typeof(RemoveSessionManagerTrustedIssuer),typeof(AddSessionManagerTrustedIssuer))]
    [Cmdlet(VerbsCommon.New, "STFSessionManagerTrustedIssuer")]
    [OutputType(typeof(SessionManagerTrustedIssuer))]
    public class NewSessionManagerTrustedIssuer : SDKCmdletBase
    {
        public const string Noun = "SessionManagerTrustedIssuer";

        /// <summary>
        /// Passed to the constructor rather than set as a property, so every issuer object built
        /// here carries the name it will be found by, as in the removal example's Where-Object on
        /// Name.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The name of this trusted issuer. The name is associated with all claims that are validated by this issuer")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Only emptiness is validated; the thumbprint's format is not checked here and is copied
        /// onto the object as given.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The certificate thumbprint of the certificate that is used by the session manager to sign SAML assertions bound for this store")]
        [ValidateNotNullOrEmpty]
        public string Thumbprint { get; set; }

        /// <summary>
        /// Optional and not validated. When omitted it stays null and is assigned as null, leaving
        /// the issuer with no tenant restriction set.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Tokens sent to storefront from this trusted issuer must be intended for this TenantId if set")]
        public string TenantId { get; set; }

        #region cmdlet processing methods     
        protected override void ProcessRecord()
        {
            try
            {
                // Object initializer: Thumbprint and TenantId are set after the constructor has
                // stored the name.
                var trustedIssuer = new SessionManagerTrustedIssuer(Name)
                {
                    Thumbprint = Thumbprint,
                    TenantId = TenantId
                };
                
                // The new object is the cmdlet's only output; callers must capture it for the add
                // step.
                WriteObject(trustedIssuer);
            }
            catch (Exception e)
            {
                // Logged under the session-manager command constant, traced with the full
                // exception text, and then reported unwrapped.
                LogException(e, CmdletConstants.SessionManager, CmdletConstants.StoreFrontCategory, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion
    }
}
