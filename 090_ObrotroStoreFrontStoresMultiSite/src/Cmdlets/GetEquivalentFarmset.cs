/*
 * Lists the equivalent farm sets held by one user farm mapping, optionally narrowed to one name.
 * It only reads: each set in the mapping's FarmSets that passes the name filter is written to the
 * pipeline as its own object, and nothing is saved. Errors are logged and reported as error
 * records instead of stopping the pipeline.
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
    /// Get the EquivalentFarmSet for a UserFarmMapping.
    /// </summary>
    [CmdletDescription("Get the EquivalentFarmSet for a UserFarmMapping", "Get the EquivalentFarmSets configured for a UserFarmMapping or a specific EquivalentFarmSet matching the supplied name.")]
    [CmdletExample(
        ExampleName = "Get all EquivalentFarmSets",
        ExampleCommand = "Get-STFEquivalentFarmset -UserFarmMapping $UserFarmMapping",
        ExampleRemarks = "Gets all existing EquivalentFarmSet on the $UserFarmMapping object.")]
    [CmdletExample(
        ExampleName = "Get specific EquivalentFarmSet",
        ExampleCommand = "Get-STFEquivalentFarmset -UserFarmMapping $UserFarmMapping -Name \"EUMapping\"",
        ExampleRemarks = "Gets the EUMapping from the UserFarmMapping $UserFarmMapping.")]
    [CmdletRelatedCmdlets(typeof(NewEquivalentFarmset))]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(EquivalentFarmSet))]
    public class GetEquivalentFarmset : SDKCmdletBase
    {
        #region Fields
        /// <summary>
        /// Appended to "STF" in the Cmdlet attribute to form the noun STFEquivalentFarmset, the
        /// same noun used by the New cmdlet for farm sets.
        /// </summary>
        private const string Noun = "EquivalentFarmset";
        #endregion Fields

        /// <summary>
        /// Gets or sets UserFarmMapping.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The UserFarmMapping to get the EquivalentFarmset from.")]
        [ValidateNotNull]
        public UserFarmMapping UserFarmMapping { get; set; }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Filter the EquivalentFarmset by name.")]
        public string Name { get; set; }

        /// <summary>
        /// The process record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // A null or empty Name lets every set through; otherwise the comparison is ordinal
                // and ignores case, so -Name "eumapping" returns a set named "EUMapping". Every
                // set sharing that name is emitted, not just the first. Each match goes out
                // through its own WriteObject call, so the caller receives separate items. No
                // match gives no output and no error.
                this.UserFarmMapping.FarmSets.Where(efs => string.IsNullOrEmpty(this.Name) || efs.Name.Equals(this.Name, StringComparison.OrdinalIgnoreCase)).ForEach(this.WriteObject);
            }
            catch (Exception exception)
            {
                // Any exception while reading FarmSets or filtering is logged, then emitted as a
                // non-terminating error named after the exception type.
                this.LogException(exception, 1, 2867);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
