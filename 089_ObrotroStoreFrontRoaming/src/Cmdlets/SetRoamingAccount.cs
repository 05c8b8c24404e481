/*
 * Sets the Published flag on the roaming account that serves a given Store. ProcessRecord finds
 * the account whose annotated service records reference the store's ServiceRef, applies the flag,
 * and saves the roaming service. Failures become non-terminating errors.
 */
using System;
using System.Management.Automation;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Roaming.Properties;
using Resources = Obrotro.StoreFront.Roaming.Properties.Resources;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// SetRoamingAccount Cmdlet
    /// </summary>
    [Cmdlet("Set", "STFRoamingAccount", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletDescription("Set the roaming account properties",
                        "Configure the roaming account properties for a given Store.")]
    [CmdletExample(ExampleName = "Set the roaming account properties to hide the Store",
                    ExampleCommand = "$store = Get-STFStoreService\r\nSet-STFRoamingAccount -StoreService $store -Published $false",
                    ExampleRemarks = "Set the Roaming account for the only configured Store service to hide the Store from Receivers.")]
    public class SetRoamingAccount : RoamingCmdletBase
    {
        /// <summary>
        /// Cmdlet noun
        /// </summary>
        public const string Noun = "RoamingAccount";

        /// <summary>
        /// StoreService for the roaming account
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Publish flag for the Store service account record
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Publish the Store service account record.")]
        public bool Published { get; set; }
        
        #region Helpers

        /// <summary>
        /// Executed on process record
        /// </summary>
        protected override void ProcessRecord()
        {
            // The confirmation check sits outside the try block, so an exception raised here is
            // not turned into an error record by this method.
            if (!ShouldProcess(StoreService.ToString()))
                return;

            // The lookup takes the first account that has any annotated service record whose
            // ServiceRef equals the store's, ignoring case. An account that serves several stores
            // is found through any one of them.
            try
            {
                //find account for StoreService
                var account = RoamingService.Roaming.Accounts.FirstOrDefault(
                    acc => acc.AnnotatedServiceRecords.Any(ann => ann.ServiceRef.Equals(StoreService.ServiceRef, StringComparison.OrdinalIgnoreCase)));

                // A store with no matching account is reported through the catch block as a
                // non-terminating error.
                if (account == null)
                    throw new Exception((string.Format(Resources.AccountNotFoundError, StoreService)));

                // Published is a plain bool that reads as false when not bound, so the account's
                // current value is passed as the default for that case.
                account.Published = GetParameterValueOrDefault("Published", Published, account.Published);

                RoamingService.Save();
            }
            catch (Exception e)
            {
                // Logs under the service record error code. The wrapped message embeds the full
                // exception text.
                LogException(e, CmdletConstants.ServiceRecord, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(
                    new Exception(string.Format("An error occurred setting the roaming account properties. {0}", e)),
                    e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        #endregion Helpers
    }
}
