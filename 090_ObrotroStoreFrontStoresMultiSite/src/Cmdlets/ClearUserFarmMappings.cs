/*
 * Removes every user-to-farm mapping from a Store service and saves the change. Once the
 * confirmation check passes, the mapping collection on the bound StoreService is emptied in memory
 * and then written out by Save. Any failure along the way is logged and turned into a PowerShell
 * error record.
 */
namespace Obrotro.StoreFront.Stores.MultiSite.Cmdlets
{
    using System;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// Clear the UserFarmMappings for a Store.
    /// </summary>
    [CmdletDescription("Clear the UserFarmMappings for a Store", "Clear all of the UserFarmMappings configured for or Store.")]
    [CmdletExample(
        ExampleName = "Clear all UserFarmMappings",
        ExampleCommand = "Clear-STFUserFarmMappings -StoreService $store",
        ExampleRemarks = "Clears all existing UserFarmMappings from the Store service $store.")]
    [CmdletRelatedCmdlets(typeof(SetUserFarmMapping), typeof(GetUserFarmMapping))]
    [Cmdlet(VerbsCommon.Clear, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class ClearUserFarmMappings : SDKCmdletBase
    {
        #region Fields
        /// <summary>
        /// Joined with "STF" in the Cmdlet attribute, so the command is Clear-STFUserFarmMappings.
        /// </summary>
        private const string Noun = "UserFarmMappings";
        #endregion Fields

        #region Public Properties
        /// <summary>
        /// Gets or sets StoreService.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service output the UserFarmMappings from.")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }
        #endregion Public Properties

        #region Methods
        /// <summary>
        /// Processs record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // With ConfirmImpact High the shell prompts by default, and -WhatIf makes this
                // return false, so nothing is cleared or saved.
                if (!this.ShouldProcess(this.CmdletName))
                {
                    return;
                }

                this.StoreService.UserFarmMappings.Clear();
                // Clearing changes only the in-memory StoreService; Save is what writes the
                // emptied list back to configuration.
                this.StoreService.Save();
            }
            catch (Exception exception)
            {
                // Failures are logged, then reported as non-terminating errors whose id is the
                // exception's full type name, so stores piped in after this one are still
                // processed.
                this.LogException(exception, 1, 2867);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion Methods
    }
}
