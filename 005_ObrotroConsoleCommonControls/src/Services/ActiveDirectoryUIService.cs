/*
 * Shows the Active Directory object picker limited to users, computers, groups, or users plus
 * groups, and returns the chosen identities as ADAccountModel objects. Each public method passes a
 * flag combination to ShowAccountPicker, which builds a picker through GetPicker. GetPicker
 * applies the same filters to all four search scopes through SetFilters before the dialog host
 * displays the picker.
 */
using Obrotro.Console.CommonControls.ActiveDirectory;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.Console.Common;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Console.CommonControls.Services
{
    public sealed class ActiveDirectoryUIService : IActiveDirectoryUIService
    {
        /// <summary>
        /// The flag values are distinct powers of two so they can be combined with |, as
        /// ShowUserAndGroupPicker does: Users | Groups is 5.
        /// </summary>
        [System.Flags]
        internal enum AccountTypes
        {
            Users = 1,
            Computers = 2,
            Groups = 4
        }

        public IList<ADAccountModel> ShowComputerPicker(IDialogHost dialogHost, bool allowMultiple)
        {
            return ShowAccountPicker(dialogHost, allowMultiple, AccountTypes.Computers);
        }

        public IList<ADAccountModel> ShowUserPicker(IDialogHost dialogHost, bool allowMultiple)
        {
            return ShowAccountPicker(dialogHost, allowMultiple, AccountTypes.Users);
        }

        public IList<ADAccountModel> ShowUserAndGroupPicker(IDialogHost dialogHost, bool allowMultiple)
        {
            return ShowAccountPicker(dialogHost, allowMultiple, AccountTypes.Users | AccountTypes.Groups);
        }

        public IList<ADAccountModel> ShowGroupPicker(IDialogHost dialogHost, bool allowMultiple)
        {
            return ShowAccountPicker(dialogHost, allowMultiple, AccountTypes.Groups);
        }

        private static IList<ADAccountModel> ShowAccountPicker(IDialogHost dialogHost, bool allowMultiple, AccountTypes accountTypes)
        {
            ADIdentityPicker picker = GetPicker(allowMultiple, accountTypes);

            // When ShowDialog returns false, the result is null rather than an empty list, so
            // callers need a null check.
            if (dialogHost.ShowDialog(picker))
            {
                // Each selected identity is copied into an ADAccountModel from its Id, DisplayName
                // and Name, and ToList builds the list before it is returned.
                return picker.Identities.Select(i => new ADAccountModel(i.Id, i.DisplayName, i.Name)).ToList();
            }

            return null; // No account selected
        }

        private static ADIdentityPicker GetPicker(bool allowMultiple, AccountTypes accountTypes)
        {
            var picker = new ADIdentityPicker
                            {
                                MultipleSelect = allowMultiple,
                                TargetComputerScope = null
                            };

            SetFilters(picker.CatalogScope, accountTypes);
            SetFilters(picker.EnterpriseScope, accountTypes);
            SetFilters(picker.ExternalJoinedDomainScope, accountTypes);
            SetFilters(picker.JoinedDomainScope, accountTypes);

            return picker;
        }

        /// <summary>
        /// Sets three filter layers on the scope from the same flags: the dialog's default filters,
        /// the down-level filter and the up-level Filter. For 5, 5 &amp; Users is 1 so users are
        /// on, 5 &amp; Computers is 0 so computers are off, and 5 &amp; Groups is 4 so groups are
        /// on.
        /// </summary>
        private static void SetFilters(DsopScope scope, AccountTypes accountTypes)
        {
            bool filterUsers = (accountTypes & AccountTypes.Users) != 0;
           bool filterComputers = (accountTypes & AccountTypes.Computers) != 0;
            bool filterGroups = (accountTypes & AccountTypes.Groups) != 0;

          scope.DialogOptions.DefaultFilterUsers = filterUsers;
            scope.DialogOptions.DefaultFilterComputers = filterComputers;
            scope.DialogOptions.DefaultFilterGroups = filterGroups;

            // Both filter objects are cleared first so that flags from an earlier setup of the
            // scope do not carry over; after that only the requested kinds are switched on, and at
            // down level groups map to global groups alone.
            scope.DownLevelFilter.Clear();

            if (filterUsers)
            {
                scope.DownLevelFilter.Users = true;
            }

            if (filterComputers)
            {
                scope.DownLevelFilter.Computers = true;
            }

            if (filterGroups)
            {
                scope.DownLevelFilter.GlobalGroups = true;
            }

            scope.Filter.Clear();

            // Unlike the down-level flags, every up-level entry is set explicitly to Enabled or
            // Disabled, and groups switch all six group variants together.
            scope.Filter.Users = filterUsers ? DsopFilterMode.Enabled : DsopFilterMode.Disabled;
            scope.Filter.Computers = filterComputers ? DsopFilterMode.Enabled : DsopFilterMode.Disabled;
            scope.Filter.UniversalGroupsDl = scope.Filter.UniversalGroupsSe = filterGroups ? DsopFilterMode.Enabled : DsopFilterMode.Disabled;
            scope.Filter.GlobalGroupsDl = scope.Filter.GlobalGroupsSe = filterGroups ? DsopFilterMode.Enabled : DsopFilterMode.Disabled;
            scope.Filter.DomainLocalGroupsDl = scope.Filter.DomainLocalGroupsSe = filterGroups ? DsopFilterMode.Enabled : DsopFilterMode.Disabled;
        }
    }
}
