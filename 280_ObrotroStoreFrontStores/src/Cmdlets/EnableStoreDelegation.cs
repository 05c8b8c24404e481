/*
 * Enables delegated authentication by setting up two-way token trust between a Store and its
 * authentication service. ProcessRecord finds the Store's authentication service through
 * StoreManagement. It then replaces the Store consumer's relying-party entry for the
 * authentication producer and replaces the producer's trusted-issuer entry for the Store consumer,
 * tying both to the Store's service token certificate. The two services are saved only after both
 * collections are updated. Any exception is logged, traced and written as a non-terminating error
 * that wraps the original.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Logging.Commands;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using System.Management.Automation;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    ///     Enable delegated authentication for a Store.    
    /// </summary>
    /// <example>
    ///     <code>
    /// PS&gt; $StoreService = Get-STFStoreService
    /// PS&gt; Enable-STFStoreDelegation $StoreService
    /// </code>
    ///     <para>
    ///     Enable delegated authentication for the specified store.
    ///     </para>
    /// </example>
    [CmdletDescription("Enable a Store to performing delegated authentication.")]
    [CmdletExample(ExampleName = "Enable delegated authentication for the specified store.", 
    ExampleRemarks = "Enable delegated authentication for the specified store.", 
    ExampleCommand = "$storeService = Get-STFStoreService\r\nEnable-STFStoreDelegation $storeService")]
    [CmdletRelatedCmdlets(typeof(DisableStoreDelegation))]    
    [Cmdlet(VerbsLifecycle.Enable, "STFStoreDelegation", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class EnableStoreDelegation : SDKCmdletBase
    {
        private const string Noun = "StoreDelegation";

        /// <summary>
        ///     The Store service to enable delegated authentication for.        
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService {get; set;}

        #region cmdlet processing methods     
        protected override void ProcessRecord()
        {            
            try
            {
                // The Store's string form is the ShouldProcess target; declining, or running with
                // -WhatIf, returns before anything is read or changed.
                if (!ShouldProcess(this.StoreService.ToString()))
                {
                    return;
                }

                StoreManagement sm = new StoreManagement(this.FrameworkManagement);
                var authService = sm.GetStoreAuthenticationService(this.StoreService);
                // With no authentication service there is no producer to trust, so this throws and
                // the catch below reports it like any other failure.
                if (authService == null)
                {
                    throw new Exception("There is no authentication service associated with this Store.");
                }

                // An existing entry for the producer's Id is removed first, so running the cmdlet
                // again replaces the relying party instead of adding a second one.
                var trti = this.StoreService.ConsumerService.RelyingParties.FirstOrDefault(ti => ti.Id.Equals(authService.ProducerService.Id));
                if (trti != null) this.StoreService.ConsumerService.RelyingParties.Remove(trti);
                // The collection's SigningId is set to the Store's service token certificate, the
                // same certificate Id used as VerifyId on the producer side below.
                this.StoreService.ConsumerService.RelyingParties.SigningId = this.StoreService.ServiceTokenCertificate.Id;

                // The new relying party has a one-hour default token lifetime capped at 20 hours,
                // and its EncipherId is the producer's own relying-party SigningId.
                this.StoreService.ConsumerService.RelyingParties.Add(new Model.TokenManagement.RelyingParty(authService.ProducerService.Id)
                {
                    DefaultLifetime = TimeSpan.FromHours(1),
                    MaxLifetime = TimeSpan.FromHours(20),
                    EncipherId = authService.ProducerService.RelyingParties.SigningId
                });

                // The same remove-then-add step on the producer side keeps one trusted issuer per
                // Store consumer Id.
                var ateti = authService.ProducerService.TrustedIssuers.FirstOrDefault(ti => ti.Id.Equals(this.StoreService.ConsumerService.Id));
                if (ateti != null) authService.ProducerService.TrustedIssuers.Remove(ateti);
                authService.ProducerService.TrustedIssuers.Add(new Model.TokenManagement.TrustedIssuer(this.StoreService.ConsumerService.Id)
                {
                    VerifyId = this.StoreService.ServiceTokenCertificate.Id
                });                       

                // Nothing has been saved until this point, so a throw earlier leaves both stored
                // configurations unchanged. A failure in the second Save can still leave the
                // authentication service saved on its own.
                authService.Save();
                this.StoreService.Save();
            }
            catch (Exception e)
            {
                LogException(e, CmdletConstants.EnableDelegation, CmdletConstants.StoreFrontCategory, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                // The original exception is kept as the inner exception, and its type name becomes
                // the error id.
                WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.SetStoreError), e), e.GetType().FullName, ErrorCategory.NotSpecified, null));                                       
            }
        }
        #endregion      
    }
}
