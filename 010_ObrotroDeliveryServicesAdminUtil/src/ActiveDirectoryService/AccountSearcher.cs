/*
 * Resolves account name strings to Active Directory accounts by building LDAP OR-filters and
 * running them through directory searchers. Inputs are parsed by the subclass's GetAccount and
 * split into domain-qualified accounts, searched per domain through one of that domain's
 * controllers, and unqualified accounts, searched through a global catalog of the current forest.
 * Accounts the forest search misses, or whose domain cannot be reached, fall back to Windows
 * name-to-SID translation. Subclasses supply the category filter, the per-name LDAP comparer,
 * input parsing and the matching of search results back to requests. Lookup state fills up on the
 * instance during a pass, and every static entry point builds a new searcher.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Principal;
using System.Text;
using Obrotro.Console.Common;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Properties;
using Domain = System.DirectoryServices.ActiveDirectory.Domain;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    /// <summary>
    /// Base for user and computer lookups. The private collections below are filled by
    /// AddAccountToProcess and read by the instance LookupAccounts, so an instance carries the
    /// state of one lookup pass.
    /// </summary>
    internal abstract class AccountSearcher
    {
        #region Constants
        /// <summary>
        /// LDAP attribute names that PopulatePropertiesToLoad requests on every search. The
        /// protected ones are also available to subclasses for reading results.
        /// </summary>
        protected const string ObjectSid = "objectSid";
        protected const string Name = "Name";
        protected const string SamName = "sAMAccountName";
        protected const string Dns = "dnsHostName";
        private const string DistinguishedName = "distinguishedName";
        private const string DefaultNamingContext = "defaultNamingContext";
        private const string NetBiosName = "nETBIOSName";
        private const string ConfigurationNamingContext = "configurationNamingContext";
        private const string LdapPrefix = "LDAP://";
        private const string DcEquals = "dc=";
        #endregion

        #region Public Functions

        /// <summary>
        /// The result is keyed by the original input string, ignoring case. Inputs that differ only
        /// in case are separate entries in _inputUserToLookupForm, so ToDictionary would throw
        /// ArgumentException on them. Exact repeats collapse into one entry earlier.
        /// </summary>
        public static IDictionary<string, AccountLookupResult> LookupAccounts(IEnumerable<string> users, bool includeGroups)
        {
            AccountSearcher accountSearcher = new UserAccountSearcher(users, includeGroups);
            return accountSearcher.LookupAccounts().ToDictionary(x => x.InputAccountName, StringComparer.OrdinalIgnoreCase);
        }
        public static IDictionary<string, AccountLookupResult> LookupComputers(IEnumerable<string> computers)
        {
            AccountSearcher accountSearcher = new ComputerAccountSearcher(computers);
            return accountSearcher.LookupAccounts().ToDictionary(x => x.InputAccountName, StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// A user searcher with groups included is built only for its category filter and LDAP
        /// comparer. The SID is passed straight to GetAccountLdapComparer, and the search runs
        /// against the forest's global catalog.
        /// </summary>
        public static bool IsBuiltInGroup(string sid)
        {
            AccountSearcher us = new UserAccountSearcher(new[]{sid}, true);
            return us.IsBuiltInGroup(us.GetSearcherForForest(), sid);
        }
        #endregion

        #region Protected Functions
        protected AccountSearcher(IEnumerable<string> accounts)
        {
            _accounts = accounts;
        }

        protected abstract string GetCategoryFilter();

        protected abstract IEnumerable<InternalLookupResult> MatchResultsToRequests(IEnumerable<SearchResult> results, IEnumerable<Account> accountNames);

        protected abstract string GetAccountLdapComparer(string name);
        protected abstract Account GetAccount(string account);
        /// <summary>
        /// Returns the account in DOMAIN\name form. For example, sAMAccountName "jdoe" with
        /// distinguishedName "CN=jdoe,DC=sales,DC=corp" resolves the NetBIOS name of "sales.corp"
        /// and prefixes it. A value that already has a backslash is returned as is. A missing or
        /// empty value throws.
        /// </summary>
        protected string GetSamName(SearchResult result)
        {
            string samName = result.Properties[SamName].Count > 0 ? result.Properties[SamName][0].ToString() : null;
            if (string.IsNullOrEmpty(samName))
            {
                throw new InvalidOperationException("Samname is absent");
            }
            if (samName.IndexOf('\\') == -1)
            {
                string netBiosName = LookupNetBiosNameFromDistinguishedName(result.Properties[DistinguishedName][0].ToString());
                samName = netBiosName + "\\" + samName;
            }
            return samName;
        }
        #endregion

        #region Fields
        private readonly IEnumerable<string> _accounts;
        /// <summary>
        /// Qualified accounts grouped by domain, so each domain needs only one searcher. Domain
        /// keys ignore case, so "SALES" and "sales" share a group.
        /// </summary>
        private readonly IDictionary<string, HashSet<Account>> _domainToUsers = new Dictionary<string, HashSet<Account>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Accounts with no domain part. They are searched in the forest's global catalog.
        /// </summary>
        private readonly HashSet<Account> _unqualifiedUsers = new HashSet<Account>();
        /// <summary>
        /// Accounts whose domain searcher could not be created. After the searches they are
        /// resolved only through NtAccountLookupUser.
        /// </summary>
        private readonly HashSet<Account> _domainNotfoundUsers = new HashSet<Account>();
        /// <summary>
        /// Maps each raw input string to its parsed Account, with case-sensitive keys. The final
        /// results are projected from this map, so every input yields exactly one result.
        /// </summary>
        private readonly IDictionary<string, Account> _inputUserToLookupForm = new Dictionary<string, Account>();

        /// <summary>
        /// Cache from the "dc=..." suffix of a distinguished name to its NetBIOS name, so each
        /// domain's RootDSE and Partitions are queried once per instance.
        /// </summary>
        private readonly IDictionary<string, string> _dcDnToNetBios = new Dictionary<string, string>();
        #endregion

        #region Internal classes
        /// <summary>
        /// Pairs a requested account with the model found for it. FoundAccount is null when nothing
        /// matched.
        /// </summary>
        protected sealed class InternalLookupResult
        {
            public InternalLookupResult(Account inputAccount, ADAccountModel account)
            {
                if (inputAccount == null)
                {
                    throw new ArgumentNullException("inputAccount");
                }
                InputAccount = inputAccount;
                FoundAccount = account;
            }

            public ADAccountModel FoundAccount { get; private set; }
            public Account InputAccount { get; private set; }

            /// <summary>
            /// A null FoundAccount becomes an error result, with the input string formatted into
            /// the resource message.
            /// </summary>
            public AccountLookupResult GetAccountLookupResult(string inputAccountName)
            {
                return FoundAccount != null ?
                    new AccountLookupResult(inputAccountName, FoundAccount) :
                    new AccountLookupResult(inputAccountName, string.Format(Resources.ActiveDirectoryService_Error_UserAccountLookupFailed, inputAccountName));
            }
        }

        /// <summary>
        /// Fallback lookup through Windows NTAccount-to-SID translation. Only the SID is filled in
        /// the model. Any exception is traced and turned into a not-found result rather than
        /// thrown.
        /// </summary>
        private InternalLookupResult NtAccountLookupUser(Account user)
        {
            ADAccountModel adAccountModel = null;
            try
            {
                var ntAccount = new NTAccount(user.DomainName, user.AccountName);

                adAccountModel = new ADAccountModel(ntAccount.Translate(typeof (SecurityIdentifier)).Value, null, null);
            }
            catch (Exception e)
            {
                Logger.TraceException(e);
                //Do nothing. We couldn't look it up. The adAccountModel will be null.
            }
            return new InternalLookupResult(user, adAccountModel);
        }

        /// <summary>
        /// Parsed input: a domain part, which may be null or empty for unqualified input, and an
        /// account name. Equals compares both parts ignoring case.
        /// </summary>
        protected sealed class Account
        {
            public Account(string domainName, string userName)
            {
                DomainName = domainName;
                AccountName = userName;
            }
            public string DomainName { get; private set; }

            public string AccountName { get; private set; }

            public override int GetHashCode()
            {
                return (AccountName != null ? AccountName.GetHashCode() : 0) ^ (DomainName != null ? DomainName.GetHashCode() : 0);
            }

            public override bool Equals(object obj)
            {
                Account account = obj as Account;
                if (account == null)
                {
                    return false;
                }
                return string.Equals(account.DomainName, DomainName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(account.AccountName, AccountName, StringComparison.OrdinalIgnoreCase);
            }
        }
        #endregion

        #region Lookup code

        private IEnumerable<AccountLookupResult> LookupAccounts()
        {
            // Every input is parsed and grouped before any search runs, so each domain is queried
            // with all of its names at once.
            foreach (var user in _accounts)
            {
                AddAccountToProcess(user);
            }

            IDictionary<Account, InternalLookupResult> results = new Dictionary<Account, InternalLookupResult>();

            // FIRST - for domain-qualified users and groups, search the domain
            foreach (var pair in _domainToUsers)
            {
                var usernames = pair.Value;
                DirectorySearcher searcher = null;
                try
                {
                    // If the domain cannot be resolved or no controller is found, its accounts are
                    // recorded for the NTAccount fallback instead of failing the whole lookup.
                    searcher = GetSearcherForDomain(pair.Key);
                }
                catch(Exception ex)
                {
                    Logger.TraceInfo("Domain '{0}' could not be found", pair.Key);
                    Logger.TraceException(ex);
                    foreach (var username in pair.Value)
                    {
                        _domainNotfoundUsers.Add(username);
                    }
                }

                if (searcher != null)
                {
                    // The searcher must stay undisposed while LookupAccounts enumerates. The
                    // searches run lazily inside that enumeration, through the yield in
                    // LookupAccountsInternal.
                    using (searcher)
                    {
                        foreach (var result in LookupAccounts(searcher, usernames))
                        {
                            results[result.InputAccount] = result;
                        }
                    }
                }
                else
                {
                    // Placeholder not-found entries so every grouped account has a result. They
                    // are overwritten by the _domainNotfoundUsers loop below. Accounts a reachable
                    // domain did not find keep their not-found result and get no fallback.
                    foreach (var account in usernames)
                    {
                        results[account] = new InternalLookupResult(account, null);
                    }
                }

            }

            // SECOND - for non-qualified users and groups, search the forest
            using (var searcher = GetSearcherForForest())
            {
                foreach (var result in LookupAccounts(searcher, _unqualifiedUsers))
                {
                    //The forest search DID find this account
                    if (result.FoundAccount != null)
                    {
                        results[result.InputAccount] = result;
                    }
                    else //The forest search DIDN'T find this account
                    {
                        // Unqualified names missing from the global catalog get one more attempt
                        // through Windows name translation.
                        results[result.InputAccount] = NtAccountLookupUser(result.InputAccount);
                    }
                }
            }

            // Runs after both searches, so these results replace the placeholders set when the
            // domain searcher failed.
            foreach (var account in _domainNotfoundUsers)
            {
                results[account] = NtAccountLookupUser(account);
            }

            // Needs an entry in results for every parsed account. This holds as long as
            // MatchResultsToRequests returns a result for each requested account, found or not.
            // The projection is lazy and is materialised by the static callers' ToDictionary.
            return _inputUserToLookupForm.Select(_ => results[_.Value].GetAccountLookupResult(_.Key));
        }

        /// <summary>
        /// Finds a controller of the named domain and returns a searcher rooted on it. The Domain
        /// and DomainController objects are disposed in finally, and the returned searcher belongs
        /// to the caller. Failures are traced and rethrown for LookupAccounts to catch.
        /// </summary>
        private DirectorySearcher GetSearcherForDomain(string domainName)
        {
            Domain domain = null;
            DomainController domainController = null;

            try
            {
                domain = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domainName));
                domainController = domain.FindDomainController();
                Logger.TraceInfo("Got searcher for domain: {0}", domain.Name);
                return domainController.GetDirectorySearcher();
            }
            catch (Exception e)
            {
                Logger.TraceException(e);
                throw;
            }
            finally
            {
                if(domainController != null)
                {
                    domainController.Dispose();
                }
                if(domain != null)
                {
                    domain.Dispose();
                }
            }
        }

        /// <summary>
        /// Searches through a global catalog of the forest containing the current user's domain, so
        /// unqualified names are matched across all domains in that forest.
        /// </summary>
        private DirectorySearcher GetSearcherForForest()
        {
            using (Domain currentDomain = Domain.GetCurrentDomain())
            {
                using (Forest forest = currentDomain.Forest)
                {
                    using (GlobalCatalog gc = forest.FindGlobalCatalog())
                    {
                        Logger.TraceInfo("Got searcher for forest: {0}", forest.Name);
                        return gc.GetDirectorySearcher();
                    }
                }
            }
        }

        private IEnumerable<InternalLookupResult> LookupAccounts(DirectorySearcher searcher, ICollection<Account> usernames)
        {
            return MatchResultsToRequests(LookupAccountsInternal(searcher, usernames), usernames);
        }

        /// <summary>
        /// Builds "(&amp;(category)(|comparer1comparer2...))" filters over at most 1000 names per
        /// batch. Each batch reuses the same searcher, reassigning its Filter. Results stream out
        /// with yield, so each batch's search runs only when the caller reaches it.
        /// </summary>
        private IEnumerable<SearchResult> LookupAccountsInternal(DirectorySearcher searcher, IEnumerable<Account> usernames)
        {
            PopulatePropertiesToLoad(searcher.PropertiesToLoad);
            foreach (var batch in usernames.Chunk(1000))
            {
                StringBuilder filterBuilder = new StringBuilder();
                filterBuilder.Append("(&(" + GetCategoryFilter() + ")(|");
                int count = 0;
                foreach (var account in batch.Select(x => x.AccountName))
                {
                    filterBuilder.Append(GetAccountLdapComparer(account));
                    count++;
                }
                // A batch that added no comparers runs no search, so an empty OR clause is never
                // sent.
                if (count <= 0)
                {
                    continue;
                }
                filterBuilder.Append("))");
                string filter = filterBuilder.ToString();
                Logger.TraceInfo("Using search filter: {0}", filter);
                searcher.Filter = filter;
                foreach (SearchResult result in searcher.FindAll())
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Combines the category filter with the built-in group bit test and a comparer for the
        /// SID. It returns true if any entry matches.
        /// </summary>
        private bool IsBuiltInGroup(DirectorySearcher searcher, string sid)
        {
            PopulatePropertiesToLoad(searcher.PropertiesToLoad);
            StringBuilder filterBuilder = new StringBuilder();
            filterBuilder.Append("(&(&" + GetCategoryFilter() + GetBuiltInGroupsFiler() + ")(|");
            filterBuilder.Append(GetAccountLdapComparer(sid));
            filterBuilder.Append("))");
            string filter = filterBuilder.ToString();
            Logger.TraceInfo("Using search filter: {0}", filter);
            searcher.Filter = filter;
            return searcher.FindAll().Count > 0;
        }

        /// <summary>
        /// Clears first, because the same searcher's collection is filled again for every lookup.
        /// </summary>
        private static void PopulatePropertiesToLoad(StringCollection propertiesToLoad)
        {
            propertiesToLoad.Clear();
            propertiesToLoad.Add(ObjectSid);
            propertiesToLoad.Add(DistinguishedName);
            propertiesToLoad.Add(SamName);
            propertiesToLoad.Add(Name);
            propertiesToLoad.Add(Dns);
        }

        #endregion

        #region adding users

        /// <summary>
        /// Domain-qualified input goes into its domain's group, and unqualified input goes into the
        /// forest set. Both kinds are recorded in _inputUserToLookupForm, and a repeated input
        /// string overwrites its earlier entry.
        /// </summary>
        private void AddAccountToProcess(string inputString)
        {
            Account account = GetAccount(inputString);
            var domain = account.DomainName;

            if (string.IsNullOrEmpty(domain))
            {
                _inputUserToLookupForm[inputString] = account;
                _unqualifiedUsers.Add(account);
            }
            else
            {
                _inputUserToLookupForm[inputString] = account;
                HashSet<Account> users;
                if (!_domainToUsers.TryGetValue(domain, out users))
                {
                    users = new HashSet<Account>();
                    _domainToUsers.Add(domain, users);
                }
                users.Add(account);
            }
        }
        #endregion

        #region Fitlers

        /// <summary>
        /// Uses the LDAP bitwise-AND matching rule to select groups whose groupType has its lowest
        /// bit set.
        /// </summary>
        private static string GetBuiltInGroupsFiler()
        {
            return "(groupType:1.2.840.113556.1.4.803:=1)";
        }
        #endregion

        #region Samname related

        /// <summary>
        /// Keys the cache by the DN suffix from the first "dc=" onward, so all accounts in the same
        /// domain reuse one NetBIOS lookup.
        /// </summary>
        private string LookupNetBiosNameFromDistinguishedName(string distinguishedName)
        {
            string domainComponent = GetDcComponentFromDistinguishedName(distinguishedName);

            if (!_dcDnToNetBios.TryGetValue(domainComponent, out var netBiosName))
            {
                string dnsDomain = GetDnsAddressFromDistinguishedName(distinguishedName);

            netBiosName = GetNetBiosName(dnsDomain);

            _dcDnToNetBios.Add(domainComponent, netBiosName);
            }
            return netBiosName;

        }

        /// <summary>
        /// Reads the domain's RootDSE, then searches the Partitions container of the configuration
        /// naming context for the crossRef whose ncName equals the default naming context, and
        /// returns its nETBIOSName. If RootDSE lacks defaultNamingContext, no crossRef matches or
        /// that search throws, it falls back to the Name property of the domain's root entry.
        /// </summary>
        private string GetNetBiosName(string domainControllerAddress)
        {
            var rootDsePath = LdapPrefix + domainControllerAddress + "/RootDSE";
            using (var rootEntry = new DirectoryEntry(rootDsePath))
            {
                if (rootEntry.Properties.Contains(DefaultNamingContext))
                {
                    var defaultNamingContext = rootEntry.Properties[DefaultNamingContext];
                    var namingContextValue = defaultNamingContext.Value.ToString();

                    using (var parentEntry = new DirectoryEntry("LDAP://cn=Partitions," + rootEntry.Properties[ConfigurationNamingContext].Value))
                    {
                        var netbiosLookupSearcher = new DirectorySearcher(parentEntry)
                                                        {
                                                            Filter = "(&(objectCategory=crossRef)(ncName=" + namingContextValue + "))",
                                                            SearchScope = SearchScope.Subtree,
                                                        };

                        netbiosLookupSearcher.PropertiesToLoad.Add(NetBiosName);
                        try
                        {
                            var result = netbiosLookupSearcher.FindOne();
                            if(result != null)
                            {
                                return result.Properties[NetBiosName][0].ToString();
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.TraceException(e, "Error looking for naming context: {0}");
                        }

                    }
                }
            }

            using (var domainEntry = new DirectoryEntry(LdapPrefix + domainControllerAddress))
            {
                return domainEntry.Properties[Name].Value.ToString();
            }
        }

        /// <summary>
        /// Returns the DN from the first "dc=" (any case) to the end. For example,
        /// "CN=jdoe,OU=Staff,DC=sales,DC=corp" gives "DC=sales,DC=corp". It throws if there is no
        /// "dc=" at all.
        /// </summary>
        private static string GetDcComponentFromDistinguishedName(string distinguishedName)
        {
            if(distinguishedName == null)
            {
                throw new ArgumentNullException(DistinguishedName);
            }
            int index = distinguishedName.IndexOf(DcEquals, StringComparison.OrdinalIgnoreCase);
            if(index == -1)
            {
                throw new ArgumentException("distinguished name '" + distinguishedName + "' incorrect format", distinguishedName);
            }
            return distinguishedName.Substring(index);
        }

        /// <summary>
        /// Turns the dc chain into a dotted DNS name. "DC=sales,DC=corp" splits into two
        /// components; Substring(3) strips each "DC=" prefix, giving "sales.corp". Any component
        /// after the first "dc=" that is not itself a dc component throws.
        /// </summary>
        private static string GetDnsAddressFromDistinguishedName(string distinguishedName)
        {
            if(distinguishedName == null)
            {
                throw new ArgumentNullException(DistinguishedName);
            }
            int index = distinguishedName.IndexOf(DcEquals, StringComparison.OrdinalIgnoreCase);
            if (index == -1)
            {
                throw new ArgumentException("distinguished name '" + distinguishedName + "' incorrect format", distinguishedName);
            }
            var domainNameComponent = distinguishedName.Substring(index);
            var components = domainNameComponent.Split(new[]{','});
            var dnsComponents = new StringBuilder();
            var first = true;
            foreach (var component in components)
            {
                if (!component.StartsWith(DcEquals, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("distinguished name '" + distinguishedName + "' incorrect format", distinguishedName);
                }
                if (!first)
                {
                    dnsComponents.Append('.');
                }
                first = false;
                dnsComponents.Append(component.Substring(3));
            }

            return dnsComponents.ToString();
        }
        #endregion
    }
}
