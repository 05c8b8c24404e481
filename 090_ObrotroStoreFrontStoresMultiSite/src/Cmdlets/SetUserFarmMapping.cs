namespace Obrotro.StoreFront.Stores.MultiSite.Cmdlets
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFrontConfiguration.Model;

    /// <summary>
    /// The Set-STFUserFarmMapping cmdlet updates a user farm mapping onto the specified Store.
    /// </summary>
    [CmdletDescription("Update the Store UserFarmMappings", "A UserFarmMapping is used to configure a specified group of users to use the EquivalentFarmSets defined within the UserFarmMapping. A UserFarmMapping can be used to partition users between defferent XenApp\\RalveVan servers.")]
    [CmdletExample(ExampleName = "Set Store UserFarmMapping", ExampleCommand = "Set-STFUserFarmMapping -UserFarmMapping $userMappingUS -EquivalentFarmSet $us1Farmset",
                   ExampleRemarks = "Update the configured UserFarmMapping for the Store service.")]
    [CmdletExample(ExampleName = "Set Store UserFarmMapping 2", ExampleCommand = "$store = get-STFStoreService -VirtualPath /Obrotro/Store\r\n$userMappingEU = Get-STFStoreUserFarmMapping -StoreService $store -Name \"EUUsers\"\r\n$eu1Farmset = New-STFEquivalentFarmset -Name \"EU1\" -AggregationGroupName \"EUUsers\" -PrimaryFarms XenApp1, XenApp2 -BackupFarms XenAppBackup -LoadBalanceMode LoadBalanced -FarmsAreIdentical $true\r\n$eu2Farmset = New-STFEquivalentFarmset -Name \"EU1\" -AggregationGroupName \"EUUsers\" -PrimaryFarms XenApp3, XenApp4 -BackupFarms XenAppBackup -LoadBalanceMode LoadBalanced -FarmsAreIdentical $true\r\nSet-STFUserFarmMapping -UserFarmMapping $userMappingEU -EquivalentFarmSet $us1Farmset, $eu2Farmset",
        ExampleRemarks = "Update the configured UserFarmMapping $userMappingEU for the Store service.")]
    [Cmdlet(VerbsCommon.Set, "STFUserFarmMapping", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    [OutputType(typeof(UserFarmMapping))]
    public class SetUserFarmMapping : SDKCmdletBase
    {
        private const string Noun = "UserFarmMapping";

        /// <summary>
        /// Initializes a new instance of the SetUserFarmMapping class.
        /// </summary>
        public SetUserFarmMapping()
            : base()
        {
            // -1 means no position was supplied; any value outside 0..Count-1 falls through to
            // append or in-place replacement rather than failing.
            this.IndexNumber = -1;
        }

        /// <summary>
        /// Gets or sets StoreService to which the UserFarmMapping relates.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The StoreService to which the UserFarmMapping relates.")]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets UserFarmMapping to add to the StoreService UserFarmMappings.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The UserFarmMapping to add to the StoreService UserFarmMappings.")]
        [ValidateNotNull]
        public UserFarmMapping UserFarmMapping { get; set; }

        /// <summary>
        /// Gets or sets GroupMembers to specify which users should use the 
        /// EquivalentFarmSet defined within the UserFarmMapping.
        /// </summary>
        /// <example>
        /// "accounts\\user, ENG\\Engineers"
        /// </example>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Assign the UserFarmMapping to the specified GroupMembers.")]
        [ValidateNotNullOrEmpty]
        public Hashtable[] GroupMembers { get; set; }

        /// <summary>
        /// Gets or sets EquivalentFarmSet to add to the UserFarmMapping.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The EquivalentFarmSets to add to the UserFarmMapping.")]
        [ValidateNotNullOrEmpty]
        public EquivalentFarmSet[] EquivalentFarmSet { get; set; }

        /// <summary>
        /// Gets or sets IndexNumber where you want the UserFarmMapping to be added.
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The position within the UserFarmMappings to insert the suppied UserFarmMapping.")]
        public int IndexNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the UserFarmMappings is to be returned to the Pipeline.
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Output the UserFarmMappings saved to the StoreService.")]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// Gets merged hashTable of GroupMembers gathered from the Cmdlet GroupMembers parameter.
        /// </summary>
        private Hashtable MergedGroupMembers
        {
            // Each read builds a fresh Lazy35 and takes its Value at once, so the merge is
            // recomputed on every access; the getter is read several times in ProcessRecord.
            get
            {
                return new Lazy35<Hashtable>(() =>
                {
                    if (this.GroupMembers == null)
                    {
                        return null;
                    }

                    Hashtable masterGroupMembers = new Hashtable();
                    foreach (Hashtable groupMembers in this.GroupMembers)
                    {
                        // When hashtables share a key, the first table in parameter order wins and
                        // later values for that key are ignored. Example: @{a=1}, @{a=2; b=3}
                        // merges to a=1, b=3. Keys compare as the Hashtable's default, which is
                        // case-sensitive for strings.
                        foreach (var key in groupMembers.Keys.Cast<object>().Where(key => !masterGroupMembers.ContainsKey(key)))
                        {
                            masterGroupMembers.Add(key, groupMembers[key]);
                        }
                    }

                    return masterGroupMembers;
                }).Value;
            }
        }

        /// <summary>
        /// Process each Cmdlet pipeline object.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Mappings are matched by name ignoring case, so "EUUsers" replaces "euusers".
                UserFarmMapping existingMapping = this.StoreService.UserFarmMappings.FirstOrDefault(ufm => ufm.Name.Equals(this.UserFarmMapping.Name, StringComparison.OrdinalIgnoreCase));

                // Does the UserFarmMapping require a GroupMember at all for a UFM?
                if (!this.UserFarmMapping.GroupMembers.Any())
                {
                    // The group members check only fires when the supplied mapping has none of its
                    // own; a mapping that already has members passes even without the GroupMembers
                    // parameter.
                    if (this.MergedGroupMembers == null ||
                        this.MergedGroupMembers.Count == 0)
                    {
                        throw new Exception("A UserFarmMapping requires at least one GroupMember");
                    }
                }

                // With SupportsShouldProcess set to false these prompts are not offered to the
                // user; the two branches differ only in the message for add versus replace.
                if ((existingMapping == null &&
                    !this.ShouldProcess("The UserFarmMapping specified does not exist within the Store and so will be added.", "Add UserFarmMapping")) ||
                    (existingMapping != null && !this.ShouldProcess("The UserFarmMapping specified exists within the Store and so will be replaced.", "Replace UserFarmMapping")))
                {
                    return;
                }

                // Duplicate names are checked before FarmSets is cleared, so a rejected call
                // leaves the mapping's farm sets untouched. The name comparison here is
                // case-sensitive, unlike the mapping lookup.
                if (this.EquivalentFarmSet != null)
                {
                    // Are there any duplicate names within the supplied farmsets
                    if (EquivalentFarmSet.GroupBy(n => n.Name).Any(c => c.Count() > 1))
                    {
                        throw new Exception("The EquivalentFarmSets contains duplicate EquivalentFarmSet names");
                    }

                    // Clear any exising farmsets in the UFM
                    this.UserFarmMapping.FarmSets.Clear();

                    // Add the new farm sets
                    this.UserFarmMapping.FarmSets.AddEquivalentFarmSets(this.EquivalentFarmSet);
                }

                // Place the UserFarmMapping within the StoreService UserFarmMappings
                if (this.IndexNumber > -1 && this.IndexNumber < this.StoreService.UserFarmMappings.Count)
                {
                    // The existing entry is removed before inserting, so the index refers to the
                    // list without it. Example: with mappings [A, B, C], replacing A at index 2
                    // gives [B, C, A'], not [B, A', C]. The range check used Count before removal,
                    // so an index equal to the last position still inserts at the new end.
                    if (existingMapping != null)
                    {
                        this.StoreService.UserFarmMappings.Remove(existingMapping);
                    }

                    this.StoreService.UserFarmMappings.Insert(this.IndexNumber, this.UserFarmMapping);
                }
                else if (existingMapping == null)
                {
                    this.StoreService.UserFarmMappings.Add(this.UserFarmMapping);
                }
                else
                {
                    // Without an index, a replaced mapping keeps its original position.
                    int position = this.StoreService.UserFarmMappings.IndexOf(existingMapping);
                    this.StoreService.UserFarmMappings.RemoveAt(position);

                    this.StoreService.UserFarmMappings.Insert(position, this.UserFarmMapping);
                }

                // Have any GroupMembers been specified
                if (this.GroupMembers != null && this.MergedGroupMembers.Count > 0)
                {
                    // Group members are replaced as a whole, not merged with the mapping's
                    // existing members. This runs after the mapping is placed in the list, which
                    // works because the same object is shared with the store's collection.
                    this.UserFarmMapping.GroupMembers.Clear();

                    // Add to the GroupMembers to each UserFarmMappings
                    foreach (var key in this.MergedGroupMembers.Keys)
                    {
                        // Keys and values are stored as strings via ToString, so a null value in a
                        // supplied hashtable fails here before Save, leaving the store unsaved.
                        this.UserFarmMapping.GroupMembers.Add(key.ToString(), this.MergedGroupMembers[key].ToString());
                    }
                }

                // Save the Store once the UserFarmMapping has been added
                this.StoreService.Save();

                // Does the User require the UFM sets to be outputted to the PowerShell pipeline
                if (this.PassThru)
                {
                    this.WriteObject(this.UserFarmMapping);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the validation exceptions above, is logged and reported
                // as a non-terminating error, so the pipeline continues with the next input
                // object.
                this.LogException(ex, CmdletConstants.MultiSite, CmdletConstants.StoreFrontCategory, false);
                this.WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
