/*
 * Builds a single EquivalentFarmSet object from the parameters and writes it to the pipeline
 * without attaching it to any store. The object is meant to be passed on, for example to the
 * EquivalentFarmSet parameter of Add-STFUserFarmMapping, which is where it becomes part of saved
 * configuration. Scalar settings are copied in the object initializer. The primary and backup farm
 * name lists are then applied through the set's own setter methods. Farm names are not checked
 * against the Store's farms here.
 */
namespace Obrotro.StoreFront.Stores.MultiSite.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// Create a new EquivalentFarmSet for a UserFarmMapping.
    /// </summary>
    [CmdletDescription("Create a new EquivalentFarmSet for a UserFarmMapping.", "An EquivalentFarmSet is a set of PrimaryFarms that provide applications and desktops. When the applications and desktops available from each farm are identical, the experience of using any of them would be equivalent to an end user, so the EquivalentFarmSet should be marked as identical. If any of the farms are not identical the applications and desktops available during enumeration and launch would vary, so the EquivalentFarmSet should be marked as not identical. During enumeration, where the farms are not marked as identical, each is queried in parallel, whereas for farms that are marked as identical, only one is queried. The enumerated resources are de-duplicated according to the AggregationGroupName setting of this and other EquivalentFarmSets available to the same user. During launch, the farms to use are selected by UserFarmMapping, EquivalentFarmSet and AggregationGroupName. Once selected they are ordered and requests are load balanced or failed over between them. EquivalentFarmSets also define BackupFarms, they will only be used should all PrimaryFarms and EquivalentFarmSets with identical AggregationGroupName become unavailable.", Notes = "Must be added to a UserFarmMapping via the Set-STFUserFarmMapping cmdlet before it can be used.")]
    [CmdletExample(
        ExampleName = "Create a new EquivalentFarmSet", 
        ExampleCommand = "$eu1Farmset = New-STFEquivalentFarmset -Name \"EU1\" -AggregationGroupName \"EUUsers\" -PrimaryFarms XenApp1, XenApp2 -BackupFarms XenAppBackup -LoadBalanceMode LoadBalanced -FarmsAreIdentical $true",
        ExampleRemarks = "Creates a new EquivalentFarmSet with two servers XenApp1 and XenApp2 that are identical and will be load balanced. Should the primary server fail XenAppBackup will be used.")]
    [CmdletRelatedCmdlets(typeof(NewEquivalentFarmset), typeof(GetUserFarmMapping), typeof(ClearUserFarmMappings), typeof(NewUserFarmMappingGroup), typeof(SetUserFarmMapping))]
    [Cmdlet(VerbsCommon.New, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(EquivalentFarmSet))]
    public class NewEquivalentFarmset : SDKCmdletBase
    {
        #region Fields
        // Combined with "STF" to make the noun STFEquivalentFarmset, matching the Get cmdlet for
        // farm sets.
        private const string Noun = "EquivalentFarmset";
        #endregion Fields

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The unique Name used to identify the EquivalentFarmSet.")]
        [ValidateNotNull]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets AggregationGroupName.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The AggregationGroupName used to de-duplicate applications and desktops that are available on multiple EquivalentFarmSets. Where multiple EquivalentFarmSets are defined the AggregationGroup will prevent the user seeing the application multiple times if it exists in both places.")]
        [ValidateNotNull]
        public string AggregationGroupName { get; set; }

        /// <summary>
        /// Gets or sets PrimaryFarms.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The PrimaryFarms. The farm names should match those defined in the Store service.")]
        [ValidateNotNullOrEmpty]
        public string[] PrimaryFarms { get; set; }

        /// <summary>
        /// Gets or sets BackupFarms.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The BackupFarms. The farm names should match those defined in the Store Service.")]
        [ValidateNotNullOrEmpty]
        public string[] BackupFarms { get; set; }

        /// <summary>
        /// Gets or sets LoadBalanceMode.
        /// </summary>
        [Parameter(Position = 4, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The load balance mode either Failover or LoadBalanced.")]
        public LoadBalanceMode LoadBalanceMode { get; set; }

        /// <summary>
        /// Gets or sets FarmsAreIdentical.
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether the PrimaryFarms in the EquivalentFarmSet all publish identical resources. Set to true if all resources are identical on all primary farms. Set to false if the deployment has some unique resources per farm.")]
        public bool FarmsAreIdentical { get; set; }

        /// <summary>
        /// The process record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Name and AggregationGroupName arrive non-null because of ValidateNotNull, and
                // LoadBalanceMode is mandatory, so the caller always names a mode. A bool property
                // reads false both when FarmsAreIdentical is omitted and when it is set to $false.
                // For that reason its value goes through the base helper together with the
                // parameter's name and true as the alternative value.
                var returnValue = new EquivalentFarmSet
                {
                    Name = this.Name,
                    AggregationGroupName = this.AggregationGroupName,
                    LoadBalanceMode = this.LoadBalanceMode,
                    FarmsAreIdentical = this.GetParameterValueOrDefault("FarmsAreIdentical", this.FarmsAreIdentical, true)
                };

                // PrimaryFarms is mandatory and validated as not null or empty, so from the shell
                // the names are always applied. The array reaches SetPrimaryFarms in the order
                // given.
                if (this.PrimaryFarms != null)
                {
                    returnValue.SetPrimaryFarms(this.PrimaryFarms);
                }

                // BackupFarms is optional and stays null when omitted, in which case no backup
                // list is set. When it is given, ValidateNotNullOrEmpty has already rejected an
                // empty array.
                if (this.BackupFarms != null)
                {
                    returnValue.SetBackupFarms(this.BackupFarms);
                }

                // The set is only emitted. It has no effect until it is captured, for example in a
                // variable, and handed to a mapping that is then saved.
                this.WriteObject(returnValue);
            }
            catch (Exception exception)
            {
                // If the initializer or either setter throws, WriteObject is never reached. The
                // caller then gets a logged, non-terminating error and no object.
                this.LogException(exception, 1, 2867);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
