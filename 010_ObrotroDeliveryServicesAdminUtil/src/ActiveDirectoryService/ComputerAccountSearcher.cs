/*
 * Specialises AccountSearcher for computer accounts. It supplies the LDAP category filter, the
 * filter clause for each name, how a raw name splits into an Account, and how directory results
 * are matched back to the requested names. MatchResultsToRequests indexes the results by SID,
 * sAMAccountName and DNS host name, then tries each requested name against those indexes in a
 * fixed order. A name that matches nothing still gets a result: a SID-only model when the name
 * parses as a SID string, otherwise a null model.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using Obrotro.Console.Common;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
    internal sealed class ComputerAccountSearcher : AccountSearcher
    {
        public ComputerAccountSearcher(IEnumerable<string> accounts)
            : base(accounts)
        {
        }

        /// <summary>
        /// An iterator: it yields one result per requested account, in request order, and does the
        /// work only as the caller enumerates.
        /// </summary>
        protected override IEnumerable<InternalLookupResult> MatchResultsToRequests(IEnumerable<SearchResult> results, IEnumerable<Account> accountNames)
        {
            // Keys ignore case. Each index uses Add, so two search results sharing a SID,
            // sAMAccountName or host name make enumeration throw ArgumentException.
            var sidToResult = new Dictionary<string, SearchResult>(StringComparer.OrdinalIgnoreCase);
            var upnToResult = new Dictionary<string, SearchResult>(StringComparer.OrdinalIgnoreCase);
            var dnsToResult = new Dictionary<string, SearchResult>(StringComparer.OrdinalIgnoreCase);

            foreach (SearchResult searchResult in results)
            {
                if (searchResult.Properties["objectSid"].Count > 0)
                {
                    string sid = GetSidString((byte[])searchResult.Properties["objectSid"][0]);
                    sidToResult.Add(sid, searchResult);
                }

                if (searchResult.Properties["sAMAccountName"].Count > 0)
                {
                    upnToResult.Add(searchResult.Properties["sAMAccountName"][0].ToString(), searchResult);
                }

                if (searchResult.Properties["dnsHostName"].Count > 0)
                {
                    dnsToResult.Add(searchResult.Properties["dnsHostName"][0].ToString(), searchResult);
                }
            }

            foreach (Account account in accountNames)
            {
                string rawName = account.AccountName;

                SearchResult entry;

                // Lookup order is host name, then the name with $ appended, then the name as
                // given, then SID string. "pc01.corp.local" hits the host index; "PC01" misses it
                // and hits "PC01$"; a string in S-1-… form falls through to the SID index.
                if (!dnsToResult.TryGetValue(rawName, out entry) &&
                    //As Computer accounts have $ appended lookup with $ to cover computer accounts specified without $ trailing.
                    !upnToResult.TryGetValue(DollarTerminate(rawName), out entry)
                    //Secondary fall back to look up by just sAmAccount
                    && !upnToResult.TryGetValue(rawName, out entry))
                {

                    sidToResult.TryGetValue(rawName, out entry);
                }

                // A match becomes an ADAccountModel. Any exception while reading its attributes is
                // logged and gives a result with a null model, so the enumeration does not stop.
                if (entry != null)
                {
                    //Pick the most appropriate sam
                    InternalLookupResult localResult;

                    try
                    {
                        string sid = entry.Properties["objectSid"].Count > 0
                                         ? GetSidString((byte[])entry.Properties["objectSid"][0])
                                         : null;

                        string sam = GetSamName(entry);

                        string dns = entry.Properties["dnsHostName"].Count > 0 ? entry.Properties["dnsHostName"][0].ToString() : null;

                        string upn = GetSidString((byte[])entry.Properties["objectSid"][0]);
                        Logger.TraceInfo("Found {0} : {1}", rawName, sam);
                        // The model's second argument prefers the host name, then the SAM name.
                        // DnsName falls back to the SAM name when the host name attribute has no
                        // values.
                        localResult = new InternalLookupResult(
                            account,
                            new ADAccountModel(sid, dns ?? sam ?? upn, sam) {DnsName = dns ?? sam}
                            );
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceException(ex, "Exception when generating account lookup result for '{0}'", account);
                        localResult = new InternalLookupResult(account, null);
                    }
                    yield return localResult;
                }
                else
                {
                    // An unmatched name that parses as a SID string still yields a model with that
                    // SID in all three fields; any other name yields a null model.
                    SecurityIdentifier securityIdentifier = null;
                    try
                    {
                        securityIdentifier = new SecurityIdentifier(rawName);
                    }
                    catch (Exception)
                    {
                        Logger.TraceInfo("Failed to find {0}", rawName);
                    }
                    if (securityIdentifier != null)
                    {
                        yield return new InternalLookupResult(
                            account,
                            new ADAccountModel(securityIdentifier.ToString(), securityIdentifier.ToString(), securityIdentifier.ToString()));

                        continue;
                    }
                    yield return new InternalLookupResult(account, null);
                }
            }
        }

        /// <summary>
        /// Converts a binary SID, read from offset 0, into its S-1-… string form, the same form
        /// used as keys in the SID index.
        /// </summary>
        private static string GetSidString(byte[] sid)
        {
            return new SecurityIdentifier(sid, 0).Value;
        }

        /// <summary>
        /// Builds a filter clause for one name from attribute name constants on the base class. A
        /// name containing a dot filters on host name. Otherwise a name that parses as a SID
        /// filters on objectSid, and anything else filters on SAM name. "PC01" gives two SAM
        /// clauses, for PC01 and PC01$, while "PC01$" gives just one.
        /// </summary>
        protected override string GetAccountLdapComparer(string name)
        {
            if (name.IndexOf('.') != -1)
            {
                return string.Format(Thread.CurrentThread.CurrentCulture, "({0}={1})", Dns, name);
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, "({0}={1})", ObjectSid, new SecurityIdentifier(name).Value);
            }
            catch (Exception)
            {
                string nameDollarTerminated = DollarTerminate(name);
                return nameDollarTerminated.Equals(name, StringComparison.Ordinal)
                                   ? string.Format(CultureInfo.InvariantCulture, "({0}={1})", SamName, nameDollarTerminated)
                                   : string.Format(CultureInfo.InvariantCulture, "({0}={1})({2}={3})", SamName, name, SamName, nameDollarTerminated);
            }
        }

        /// <summary>
        /// Appends at most once, so "PC01" becomes "PC01$" and "PC01$" comes back unchanged.
        /// </summary>
        private static string DollarTerminate(string accountName)
        {
            if (!accountName.EndsWith("$", StringComparison.Ordinal))
            {
                //If string does not have $ at the end append it.
                //In case of account which do not end with $,this will create a miss
                //In case of account with $ it will miss too but will be caught by the reverse case
                return accountName + "$";
            }
            return accountName;
        }

        /// <summary>
        /// Splits a raw name into the two Account constructor arguments, checking for a backslash
        /// before a dot. "CORP\PC01" gives "CORP" and "PC01"; "pc01.corp.local" gives "corp.local"
        /// and the full name; a plain "PC01" gives null and "PC01".
        /// </summary>
        protected override Account GetAccount(string account)
        {
            int idx = account.IndexOf('\\');
            if (idx != -1)
            {
                return new Account(account.Substring(0, idx), account.Substring(idx + 1));
            }
            int idx1 = account.IndexOf('.');
            if (idx1 != -1)
            {
                return new Account(account.Substring(idx1 + 1), account);
            }
            return new Account(null, account);
        }

        /// <summary>
        /// Returned without surrounding parentheses, unlike the clauses from
        /// GetAccountLdapComparer.
        /// </summary>
        protected override string GetCategoryFilter()
        {
            return "objectCategory=computer";
        }
    }
}
