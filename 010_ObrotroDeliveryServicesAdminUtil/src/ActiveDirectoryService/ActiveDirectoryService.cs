using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using Obrotro.Console.Common;
using Domain = System.DirectoryServices.ActiveDirectory.Domain;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    /// <summary>
    /// Implementation of IActiveDirectoryService.  Currently a wrapper around a set of scripts.
    /// </summary>
    public sealed class ActiveDirectoryService : IActiveDirectoryService
    {
        #region public functions

        #region Find domains

        /// <summary>
        /// The ActiveDirectoryService.GetLocalDomains gets all of the domains in the current Forest
        /// </summary>
        /// <returns>all of the domains in the current Forest</returns>
        public IEnumerable<ADDomainModel> GetLocalDomains()
        {
            // ToList runs the enumeration now, while the forest's domains are still reachable,
            // rather than deferring it to the caller.
            return Forest.GetCurrentForest().Domains.Cast<Domain>().Select(d => new ADDomainModel(d)).ToList();
        }

        /// <summary>
        /// Gets the domain of the current user
        /// </summary>
        /// <returns>The domain of the current user</returns>
        public ADDomainModel GetCurrentDomain()
        {
            Domain domain = Domain.GetCurrentDomain();
            ADDomainModel model = new ADDomainModel(domain);
            return model;
        }

        /// <summary>
        /// Gets the domain of the current Computer
        /// </summary>
        /// <exception cref="ActiveDirectoryObjectNotFoundException">Thrown when a computer is not joined to a domain</exception>
        /// <returns>Returns the domain of the current Computer</returns>
        public ADDomainModel GetComputerDomain()
        {
            // Uses the machine's domain membership, which can differ from the signed-in user's
            // domain returned by GetCurrentDomain.
            Domain domain = Domain.GetComputerDomain();
            ADDomainModel model = new ADDomainModel(domain);
            return model;
        }

        /// <summary>
        /// Creates an <see cref="ADDomainModel"/> from a domain name
        /// </summary>
        /// <param name="domainName">The domain name to use</param>
        /// <exception cref="ActiveDirectoryServerDownException">The domain can not found or contacted</exception>
        /// <returns>Returns an <see cref="ADDomainModel"/> from a domain name</returns>
        public ADDomainModel GetADDomainFromDomainName(string domainName)
        {
            var context = new DirectoryContext(DirectoryContextType.Domain, domainName);
            ADDomainModel model = new ADDomainModel(Domain.GetDomain(context));
            return model;
        }

        /// <summary>
        /// Gets all the domains in the current forest and calls DomainFoundHandler for each.
        /// Returns when finished
        /// </summary>
        /// <param name="foundDomainHandler">DomainFoundHandler callback for incremental searching</param>
        public void GetAllDomains(DomainFoundHandler foundDomainHandler)
        {
            new GetDomainsScript(foundDomainHandler).Run();
        }
        #endregion

        #region Seek through AD

        /// <summary>
        /// Get all of the children elements of a given ADDirectoryEntryModel
        /// The object can be a FQDN, netbios name, or ou name
        /// </summary>
        /// <param name="domain">The branch "container" that may contain containers and objects.</param>
        /// <returns>objects contained in the container</returns>
        public IEnumerable<ADDirectoryEntryModel> GetChildItems(ADDirectoryEntryModel domain)
        {
                return new GetDirectoryEntriesScript(domain).Run();
        }

        #endregion

        #region Account Lookup

        /// <summary>
        /// De-alias an array of computers
        /// </summary>
        /// <param name="computerStrings">An array of strings to resolve to ADAccounts</param>
        /// <returns>Lookup results keyed by input string</returns>
        public IDictionary<string, AccountLookupResult> LookupComputers(IEnumerable<string> computerStrings)
        {
            return new ComputerAccountLookupScript(computerStrings).Run();
        }

        /// <summary>
        /// De-Alias an array of users
        /// </summary>
        /// <param name="userStrings">An array of strings to resolve to ADAccounts</param>
        /// <returns>Lookup results keyed by input string</returns>
        public IDictionary<string, AccountLookupResult> LookupUsers(IEnumerable<string> userStrings)
        {
            return new UserAccountsLookupScript(userStrings).Run();
        }

        /// <summary>
        /// De-Alias an array of users and groups
        /// </summary>
        /// <param name="userStrings">An array of users to resolve to ADAccounts</param>
        /// <returns>Lookup results keyed by input string</returns>
        public IDictionary<string, AccountLookupResult> LookupUsersAndGroups(IEnumerable<string> userStrings)
        {
            return new UserAccountsLookupScript(userStrings, true).Run();
        }

        #endregion

        #region AD Information

        /// <summary>
        /// Gets the Default domain and OU for new computers.
        /// </summary>
        /// <returns>The domain and OU being searched</returns>
        public ADDirectoryEntryModel GetDefaultLocationForNewComputers()
        {
            return new GetDefaultComputerOUScript().Run();
        }
        /// <summary>
        /// Gets the Default OU in a domain for new computers.
        /// </summary>
        /// <param name="domain">The domain to search</param>
        /// <returns>The domain and OU being searched</returns>
        public ADDirectoryEntryModel GetDefaultLocationForNewComputers(ADDomainModel domain)
        {
            return new GetDefaultComputerOUScript(domain).Run();
        }

        /// <summary>
        /// Checks if the current user has permissions to create an account in a given container
        /// </summary>
        /// <param name="containerDN">The DN path of the OU to check.</param>
        /// <returns>Whether the current user has permissions to create an account in a given container</returns>
        public bool CanCurrentUserCreateAccountsInSpecifiedContainer(string containerDN)
        {
#pragma warning disable 612,618
            // Warnings 612 and 618 are obsolete-member warnings; they are suppressed only around
            // this call.
            return new CheckADCreatePermissionsScript(containerDN).Run();
#pragma warning restore 612,618
        }

        /// <summary>
        /// Checks if the current user has permissions to create an account in a given container
        /// </summary>
        /// <param name="directoryEntry">The ADDirectoryEntry of the OU to check.</param>
        /// <returns>Whether the current user has permissions to create an account in a given container</returns>
        public bool CanCurrentUserCreateAccountsInSpecifiedContainer(ADDirectoryEntryModel directoryEntry)
        {
#pragma warning disable 612,618
            return new CheckADCreatePermissionsScript(directoryEntry).Run();
#pragma warning restore 612,618
        }

        /// <summary>
        /// Checks a collection of Computer accounts to see if they exist in AD
        /// </summary>
        /// <param name="accounts">A collection of ADAccountModel to check</param>
        /// <returns>Lookup results keyed by SAMName</returns>
        public IDictionary<string, AccountLookupResult> CheckComputerAccounts(IEnumerable<ADAccountModel> accounts)
        {
            // Only SamName is passed on, so results are keyed by SamName and other model fields
            // play no part in the lookup.
            return CheckComputerAccounts(accounts.Select(account => account.SamName));
        }

        /// <summary>
        /// Checks a collection of Computer accounts to see if they exist in AD
        /// </summary>
        /// <param name="accountReferences">A collection of SAMNames to check</param>
        /// <returns>Lookup results keyed by account reference</returns>
        public IDictionary<string, AccountLookupResult> CheckComputerAccounts(IEnumerable<string> accountReferences)
        {
            return CheckAccounts(accountReferences, LookupComputers);
        }

        /// <summary>
        /// Checks a collection of User accounts to see if they exist in AD
        /// </summary>
        /// <param name="accountReferences">A collection of SAMNames to check</param>
        /// <returns>Lookup results keyed by account reference</returns>
        public IDictionary<string, AccountLookupResult> CheckUserAccounts(IEnumerable<string> accountReferences)
        {
            return CheckAccounts(accountReferences, LookupUsers);
        }

        /// <summary>
        /// Checks a collection of User and Group accounts to see if they exist in AD
        /// </summary>
        /// <param name="accountReferences">A collection of SAMNames to check</param>
        /// <returns>Lookup results keyed by account reference</returns>
        public IDictionary<string, AccountLookupResult> CheckUserAndGroupAccounts(IEnumerable<string> accountReferences)
        {
            return CheckAccounts(accountReferences, LookupUsersAndGroups);
        }


        /// <summary>
        /// Sole role is to apply the chosen lookup delegate, so the Check* methods share one path.
        /// </summary>
        private static IDictionary<string, AccountLookupResult> CheckAccounts(
            IEnumerable<string> accountReferences,
            Func<IEnumerable<string>, IDictionary<string, AccountLookupResult>> accountLookup)
        {
            return accountLookup.Invoke(accountReferences);
        }

        /// <summary>
        /// Determine if the current user is a domain user
        /// </summary>
        /// <returns>True if the user is a domain user</returns>
        public bool IsCurrentUserADomainUser()
        {
            return new DomainMembershipScript().Run();
        }

        /// <summary>
        /// Determine if the current machine is joined to a domain.
        /// </summary>
        /// <returns>True if the machine is joined to a domain</returns>
        public bool IsCurrentMachineADomainMachine()
        {
            return new ComputerDomainMembershipScript().Run();
        }

        /// <summary>
        /// Determine if the specified account sid is a local account.
        /// </summary>
        /// <param name="sid">The SID of the account to check.</param>
        /// <returns>True if the account is a local account.</returns>
        public bool IsAccountSidLocal(string sid)
        {
            var localAccount = false;
            // Searches only the local machine's account store, so a match means the SID belongs to
            // a local user.
            using (var principalContext = new PrincipalContext(ContextType.Machine))
            {
                // Uses UserPrincipal, so a local group SID is not found and yields false.
                using (var principal = UserPrincipal.FindByIdentity(principalContext, IdentityType.Sid, sid))
                {
                    if (principal != null)
                    {
                        localAccount = true;
                    }
                }
            }

            return localAccount;
        }

        /// <summary>
        /// True only for groups with the built-in flag found through a forest global catalog
        /// search. Needs the machine to be in a domain with a reachable global catalog.
        /// </summary>
        public bool IsAccountSidBuiltInGroup(string sid)
        {
            return AccountSearcher.IsBuiltInGroup(sid);
        }
        #endregion
        #endregion
    }
}
