/*
 * Creates a user farm mapping, places it in a Store service's mapping list and saves the store.
 * The group hashtables supplied by the caller are first merged into one table. The new mapping
 * then gets that table and its equivalent farm sets, and is placed in the store's ordered
 * UserFarmMappings list before Save persists it. With PassThru, the whole mapping list is written
 * back out, not just the new entry.
 */
namespace Obrotro.StoreFront.Stores.MultiSite.Cmdlets
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// Add a new UserFarmMapping to a Store Service.
    /// </summary>
    [CmdletDescription("Add a new UserFarmMapping to a Store Service.", "A UserFarmMapping is used to configure a specified group of users to use the EquivalentFarmSets defined within the UserFarmMapping. A UserFarmMapping can be used to partition users between defferent XenApp\\RalveVan servers.")]
    [CmdletExample(
        ExampleName = "Add a new UserFarmMapping",
        ExampleCommand = "$store = Get-STFStoreService -VirtualPath /Obrotro/Store\r\n$eu1Farmset = New-STFEquivalentFarmset -Name \"EU1\" -AggregationGroupName \"EUUsers\" -PrimaryFarms XenApp1, XenApp2 -BackupFarms XenAppBackup -LoadBalanceMode LoadBalanced -FarmsAreIdentical $true\r\nAdd-STFUserFarmMapping -StoreService $store -Name \"EUUsers\" -GroupMembers (New-STFUserFarmMappingGroup -AllUsers) -EquivalentFarmSet $eu1Farmset",
        ExampleRemarks = "Adds a new UserFarmMapping to the /Obrotro/Store Store service for all users.")]
    [CmdletExample(
        ExampleName = "Add a new UserFarmMapping 2", 
        ExampleCommand = "$store = get-STFStoreService -VirtualPath /Obrotro/Store\r\n$eu1Farmset = New-STFEquivalentFarmset -Name \"EU1\" -AggregationGroupName \"EUUsers\" -PrimaryFarms XenApp1, XenApp2 -BackupFarms XenAppBackup -LoadBalanceMode LoadBalanced -FarmsAreIdentical $true\r\nAdd-STFUserFarmMapping -StoreService $store -Name \"EUUsers\" -GroupMembers @{\"EUGroup1\" = \"S-1-5-21-7375663-6890924511-1272660413-2944159\"} -EquivalentFarmSet $eu1Farmset",
        ExampleRemarks = "Adds a new UserFarmMapping to the /Obrotro/Store Store service for EUGroup1.")]
    [CmdletExample(
        ExampleName = "Add a new UserFarmMapping 3",
        ExampleCommand = "$store = get-STFStoreService -VirtualPath /Obrotro/Store\r\n$eu1Farmset = New-STFEquivalentFarmset -Name \"EU1\" -AggregationGroupName \"EUUsers\" -PrimaryFarms XenApp1, XenApp2 -BackupFarms XenAppBackup -LoadBalanceMode LoadBalanced -FarmsAreIdentical $true\r\nAdd-STFUserFarmMapping -StoreService $store -Name \"EUUsers\" -GroupMembers (New-STFUserFarmMappingGroup -GroupName \"EUGroup1\" -AccountSid \"S-1-5-21-7375663-6890924511-1272660413-2944159\") -EquivalentFarmSet $eu1Farmset",
        ExampleRemarks = "Adds a new UserFarmMapping to the /Obrotro/Store Store service for EUGroup1.")]
    [CmdletRelatedCmdlets(typeof(ClearUserFarmMappings), typeof(SetUserFarmMapping), typeof(NewEquivalentFarmset))]
    [Cmdlet(VerbsCommon.Add, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(UserFarmMapping))]
    public class NewStoreUserFarmMapping : SDKCmdletBase
    {
        #region Fields
        // Joined with "STF" under the Add verb, so the command is Add-STFUserFarmMapping even
        // though the class name says New.
        private const string Noun = "UserFarmMapping";
        #endregion Fields

        /// <summary>
        /// Initialises a new instance of the <see cref="NewStoreUserFarmMapping" /> class.
        /// </summary>
        public NewStoreUserFarmMapping()
        {
            // -1 means no position was requested. An unbound optional parameter keeps this value,
            // so ProcessRecord then appends the mapping at the end.
            this.IndexNumber = -1;
        }

        /// <summary>
        /// Gets or sets StoreService.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service to add the UserFarmMapping to.")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The unique name used to identify the UserFarmMapping.")]
        [ValidateNotNull]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets GroupMembers.
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The Windows groups to which the UserFarmMapping will apply. The default value will assign all users to the UserFarmMapping. The @{\"Everyone\" = \"Everyone\"} is equivalent to specifying Domain Users and the Domain Users SID.")]
        [ValidateNotNullOrEmpty]
        public Hashtable[] GroupMembers { get; set; }

        /// <summary>
        /// Gets or sets EquivalentFarmSet.
        /// </summary>
        [Parameter(Position = 4, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The EquivalentFarmSets that will be assigned to the UserFarmMapping.")]
        public EquivalentFarmSet[] EquivalentFarmSet { get; set; }

        /// <summary>
        /// Gets or sets IndexNumber.
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The position within the UserFarmMappings to insert the suppied UserFarmMapping.")]
        public int IndexNumber { get; set; }

        /// <summary>
        /// Gets or sets PassThru.
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Output the UserFarmMappings saved to the StoreService.")]
        public SwitchParameter PassThru { get; set; }

        // Flattens the array of group hashtables into one table. The first hashtable to supply a
        // key keeps it, and later duplicates are dropped: @{A=1} followed by @{A=2; B=3} yields
        // A=1 and B=3. Each read builds a fresh table.
        private Hashtable MergedGroupMembers
        {
            get
            {
                return new Lazy<Hashtable>(
                    () =>
                    {
                        // A null GroupMembers is handed on to SetGroupMembers as null rather than
                        // as an empty table.
                        if (this.GroupMembers == null)
                        {
                            return null;
                        }

                        var internalHashTable = new Hashtable();

                        foreach (var currentHashTable in this.GroupMembers)
                        {
                            // Keys already taken by an earlier table are skipped. The merged table
                            // is a plain Hashtable whose default equality is case-sensitive for
                            // strings, so "Everyone" and "everyone" both survive.
                            foreach (var key in currentHashTable.Keys.Cast<object>().Where(key => !internalHashTable.ContainsKey(key)))
                            {
                                internalHashTable.Add(key, currentHashTable[key]);
                            }
                        }

                        return internalHashTable;
                    }).Value;
            }
        }

        /// <summary>
        /// Process the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The mapping is fully built before it is placed in the store list, so an
                // exception from either setter leaves the store's list unchanged.
                var newUserFarmMapping = new UserFarmMapping { Name = this.Name };

                newUserFarmMapping.SetGroupMembers(this.MergedGroupMembers);
                // EquivalentFarmSet can also arrive from the pipeline. When it is null,
                // SetEquivalentFarmSets is skipped and FarmSets keeps whatever the new mapping
                // started with.
                if (this.EquivalentFarmSet != null)
                {
                    newUserFarmMapping.FarmSets.SetEquivalentFarmSets(this.EquivalentFarmSet);
                }

                // An index is used for insertion only if it falls inside the current list;
                // anything else is appended. With three existing mappings, 1 inserts ahead of the
                // old second entry, while -1, 3 or 7 all append.
                if (this.IndexNumber > -1 && this.IndexNumber < this.StoreService.UserFarmMappings.Count)
                {
                    this.StoreService.UserFarmMappings.Insert(this.IndexNumber, newUserFarmMapping);
                }
                else
                {
                    this.StoreService.UserFarmMappings.Add(newUserFarmMapping);
                }

                // Save writes the updated list to configuration; until it runs, the new mapping
                // exists only in the in-memory StoreService.
                this.StoreService.Save();

                if (this.PassThru)
                {
                    // ToList takes a snapshot, and every mapping in the store is emitted in list
                    // order, which shows where the new one landed.
                    this.StoreService.UserFarmMappings.ToList().ForEach(this.WriteObject);
                }
            }
            catch (Exception exception)
            {
                // Any failure, including one from Save after the list was already changed in
                // memory, is logged and reported as a non-terminating error.
                this.LogException(exception, 1, 2867);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
