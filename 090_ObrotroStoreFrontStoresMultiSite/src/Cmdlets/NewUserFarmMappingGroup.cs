/*
 * Produces the one-entry hashtable that describes a group for a user farm mapping, pairing a
 * display name with an account identifier. The parameter set chosen at binding decides the
 * content. The AllUsers switch yields a fixed "everyone" entry, while GroupName with AccountSid
 * yields a caller-defined entry. The result is only written out, ready for the GroupMembers
 * parameter of Add-STFUserFarmMapping.
 */
namespace Obrotro.StoreFront.Stores.MultiSite.Cmdlets
{
    using System;
    using System.Collections;
    using System.Management.Automation;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// Create a new UserFarmMapping group.
    /// </summary>
    [CmdletDescription("Create a new UserFarmMapping group", "Create a group to which a UserFarmMapping can be assigned. A UserFarmMapping is used to configure a specified group of users to use the EquivalentFarmSets defined within the UserFarmMapping. A UserFarmMapping can be used to partition users between defferent XenApp\\RalveVan servers.")]
    [CmdletExample(
        ExampleName = "New UserFarmMappingGroup for all user",
        ExampleCommand = "New-STFUserFarmMappingGroup -AllUsers",
        ExampleRemarks = "Creates a new UserMappingGroup for a UserFarmMapping.")]
    [Cmdlet(VerbsCommon.New, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    [OutputType(typeof(Hashtable))]
    public class NewUserFarmMappingGroup : SDKCmdletBase
    {
        #region Fields
        /// <summary>
        /// Joined with "STF" to form New-STFUserFarmMappingGroup.
        /// </summary>
        private const string Noun = "UserFarmMappingGroup";
        /// <summary>
        /// AllUsers belongs to one parameter set and GroupName/AccountSid to the other, so the two
        /// styles cannot be mixed in a single call.
        /// </summary>
        private const string ParamsetAllUsers = "AllUsersParameterSet";
        private const string ParamsetAccounts = "AccountParameterSet";
        #endregion Fields

        /// <summary>
        /// Gets or sets GroupName.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamsetAccounts, HelpMessage = "A display only group name.")]
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the AccountSid.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamsetAccounts, HelpMessage = "Output the saved UserFarmMapping.")]
        public string AccountSid { get; set; }

        /// <summary>
        /// Gets or sets AllUsers.
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ParamsetAllUsers, HelpMessage = "A UserFarmMapping group that is applicable to all users.")]
        public SwitchParameter AllUsers { get; set; }

        /// <summary>
        /// The process record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // ParameterSetName is the set PowerShell resolved at binding, so checking for the
                // all-users set is enough. Any other call came through the account set.
                if (this.ParameterSetName.Equals(ParamsetAllUsers))
                {
                    this.WriteObject(new Hashtable { { "everyone", "everyone" } });
                    // Returning here ends the record, so the account-style entry below is not also
                    // written.
                    return;
                }

                // Both values are mandatory in this set, so neither is null or empty. The SID text
                // is copied as given, with no format check.
                this.WriteObject(new Hashtable { { this.GroupName, this.AccountSid } });
            }
            catch (Exception exception)
            {
                this.LogException(exception, 1, 2867);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
