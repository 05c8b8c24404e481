/*
 * Turns off delegated authentication for a store by removing the two-way trust between the store's
 * token consumer service and its authentication service's token producer, then saving both
 * services. After confirmation, two entries are removed if present, each matched by Id: the
 * store's relying-party entry that points at the producer, and the producer's trusted-issuer entry
 * that points at the consumer. With ConfirmImpact High, PowerShell prompts by default before each
 * store unless -Confirm:$false is given. Failures, including a store with no authentication
 * service, surface as a non-terminating error that carries the store-error resource text with the
 * original exception inside.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.AdminApi;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Stores.Properties;
using Obrotro.StoreFrontConfiguration.Model;
using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    [CmdletDescription(
      "Disable a Store from performing delegated authentication."
      )]
    [CmdletExample(
       ExampleName = "Disable delegated authentication for the specified store.",
       ExampleCommand = @"$storeService = Get-STFStoreService
Disable-STFStoreDelegation $storeService",
       ExampleRemarks = "Disable delegated authentication for the specified store."
        )]
    [CmdletRelatedCmdlets(
        typeof(EnableStoreDelegation)
        )]
    [Cmdlet(VerbsLifecycle.Disable, "STFStoreDelegation", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class DisableStoreDelegation : SDKCmdletBase
    {
        private const string Noun = "StoreDelegation";

        /// <summary>
        /// Gets or sets the store service.
        /// </summary>
        /// <value>
        /// The store service.
        /// </value>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // ShouldProcess returns false under -WhatIf or when the user declines the prompt,
                // and then nothing is read or changed for this store.
                if (!base.ShouldProcess(StoreService.ToString()))
                {
                    return;
                }

                // Remove relationship in relying-party/trusted-issuer entry
                StoreManagement storeManagement = new StoreManagement(base.FrameworkManagement);
                Model.Authentication.AuthenticationService authenticationService = storeManagement.GetStoreAuthenticationService(StoreService);
                // This is thrown rather than returned so that the catch block below reports it as
                // an error for this store.
                if (authenticationService == null)
                {
                    throw new Exception("There is no authentication service associated with this Store.");
                }

                // Only the first entry whose Id equals the producer's Id is removed. A store with
                // no such entry is left as is, and processing continues.
                Model.TokenManagement.RelyingParty relyingParty = StoreService.ConsumerService.RelyingParties.FirstOrDefault(ti => ti.Id.Equals(authenticationService.ProducerService.Id));
                if (relyingParty != null)
                {
                    StoreService.ConsumerService.RelyingParties.Remove(relyingParty);
                }

                // This is the reverse link: the producer's trusted issuer whose Id equals the
                // store's consumer Id, again removing only the first match.
                Model.TokenManagement.TrustedIssuer trustedIssuer = authenticationService.ProducerService.TrustedIssuers.FirstOrDefault(ti => ti.Id.Equals(StoreService.ConsumerService.Id));
                if (trustedIssuer != null)
                {
                    authenticationService.ProducerService.TrustedIssuers.Remove(trustedIssuer);
                }

                // Both services are saved whether or not any entry was found, the authentication
                // service first and then the store.
                authenticationService.Save();
                StoreService.Save();
            }
            catch (Exception ex)
            {
                LogException(ex, 12, 2854, false);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", base.CmdletName, ex));
                base.WriteError(new ErrorRecord(new Exception(string.Format(Resources.SetStoreError), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
