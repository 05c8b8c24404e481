/*
 * Deletes user farm mappings from a Store service, selected either by name or by a mapping object,
 * and then saves the store. After confirmation, the parameter set chosen at binding picks the
 * removal path. A single Save follows whichever path ran.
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
    /// Remove a UserFarmMapping from the Store.
    /// </summary>
    [CmdletDescription("Remove a UserFarmMapping from the Store", "Remove the UserFarmMapping configured for or Store.")]
    [CmdletExample(
        ExampleName = "Remove a UserFarmMapping",
        ExampleCommand = "$store = Get-STFStoreService -VirtualPath /Obrotro/Store\r\nRemove-STFUserFarmMapping -StoreService $store -Name \"EUMapping\"",
        ExampleRemarks = "Remove the EUMapping from the UserFarmMappings for the Store service /Obrotro/Store.")]
    [CmdletRelatedCmdlets(typeof(SetUserFarmMapping), typeof(GetUserFarmMapping))]
    [Cmdlet(VerbsCommon.Remove, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveUserFarmMapping : SDKCmdletBase
    {
        #region Fields
        private const string Noun = "UserFarmMapping";
        /// <summary>
        /// UserFarmMapping and Name each belong to one of these sets, so a call supplies exactly
        /// one of them alongside StoreService.
        /// </summary>
        private const string ParamSetName = "UserFarmMappingName";
        private const string ParamSetObject = "UserFarmMappingObject";
        #endregion Fields

        #region Public Properties
        /// <summary>
        /// Gets or sets StoreService.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service output the UserFarmMappings from.")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets UserFarmMapping.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamSetObject, HelpMessage = "The UserFarmMapping to remove from the StoreService UserFarmMappings.")]
        [ValidateNotNull]
        public UserFarmMapping UserFarmMapping { get; set; }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamSetName, HelpMessage = "The unique name used to identify the UserFarmMapping.")]
        [ValidateNotNull]
        public string Name { get; set; }
        #endregion Public Properties

        #region Methods
        /// <summary>
        /// Process record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // ConfirmImpact High means the shell asks for confirmation by default. Declining,
                // or using -WhatIf, returns here before anything is removed or saved.
                if (!this.ShouldProcess(this.CmdletName))
                {
                    return;
                }

                if (this.ParameterSetName.Equals(ParamSetName))
                {
                    // Every mapping whose name matches, ignoring case, is removed, so duplicates
                    // all go in one call. Zero matches is not an error, and Save still runs.
                    this.StoreService.UserFarmMappings.RemoveAll(ufm => ufm.Name.Equals(this.Name, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    // This path relies on the collection's Remove to locate the given object
                    // instead of comparing names.
                    this.StoreService.UserFarmMappings.Remove(this.UserFarmMapping);
                }
                
                // Save follows either path; until it runs, the removal exists only in the
                // in-memory StoreService.
                this.StoreService.Save();
            }
            catch (Exception exception)
            {
                // Failures from removal or Save are logged and reported as non-terminating errors
                // named after the exception type.
                this.LogException(exception, 1, 2867);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion Methods
    }
}
