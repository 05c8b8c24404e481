/*
 * Discovers Active Directory structure and resolves account names into models.
 * GetDirectoryEntriesScript runs a one-level LDAP search under a given entry, and GetDomainsScript
 * walks the current forest, its domains and every reachable forest and domain trust depth-first,
 * reporting each loaded domain through a callback. GetDomainsScript also fills a static
 * forest-to-domain-name map on its first complete walk, which later runs replay instead of walking
 * again. UserAccountSearcher supplies the per-name LDAP filter, the name parsing and the result
 * matching that AccountSearcher.LookupAccounts uses, and UserAccountsLookupScript hands its names
 * to that method. The remaining types are contracts and enums for services, certificates, logging,
 * registry and assembly helpers.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Exceptions;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.Console.Common;

namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
	// Handles the grunt work of dialing out to network resources.  Enumerates the direct children
	// of a particular directory entry.  This is useful for building a shallow DN tree, because 
	// containers are not last in a DN hierarchy.
	internal sealed class GetDirectoryEntriesScript
	{
		private readonly DirectoryEntry _directoryEntry;
		/// <summary>
		/// Only a null model is rejected; the DirectoryEntry it carries is taken as given and
		/// becomes the search root.
		/// </summary>
		public GetDirectoryEntriesScript(ADDirectoryEntryModel root)
		{
			if(root == null) throw new ArgumentNullException("root");

			// Get the underlying DirectoryEntry 
			_directoryEntry = root.DirectoryEntry;
		}

		/// <summary>
		/// OneLevel scope returns only the immediate children of the root, not the root itself and
		/// not deeper descendants; each hit is reopened as its own DirectoryEntry and wrapped in a
		/// new model.
		/// </summary>
		public IEnumerable<ADDirectoryEntryModel> Run()
		{
			// Look for container types, server types and OUs

			// Foreach goes WAY too slow, so we ended up doing this (DO NOT CHANGE):
			using(var searcher = new DirectorySearcher(_directoryEntry)
				{
					SearchScope = SearchScope.OneLevel,
					Filter = Filter
				}
			)
			{
				// FindAll runs the query once with the static Filter; an empty result gives an
				// empty list rather than null.
				var results = searcher.FindAll();

				// ToList forces the projection to run while the searcher is still inside the using
				// block, so the caller receives a finished list rather than a lazy query over a
				// disposed searcher.
				return results.Cast<SearchResult>().Select(sr => new ADDirectoryEntryModel(sr.GetDirectoryEntry())).ToList();
			}
		}

		/// <summary>
		/// Built once when the type is first used and shared by every instance.
		/// </summary>
		private static readonly string Filter = CreateFilter();

		private static string CreateFilter()
		{
			// Joins one objectClass clause per DirectoryTypes entry inside an OR and excludes
			// advanced-view objects; for entries "container" and "organizationalUnit" the result
			// is
			// "(&(|(objectClass=container)(objectClass=organizationalUnit))(!showInAdvancedViewOnly=TRUE))".
			return "(&(|" + ADDirectoryEntryModel.DirectoryTypes.Aggregate("", (current, s) => current + ("(objectClass=" + s + ")")) + ")(!showInAdvancedViewOnly=TRUE))";
		}
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
	internal sealed class GetDomainsScript
	{
		#region Implementation Members

		/// <summary>
		/// Invoked synchronously, once for each domain that loads during a walk, or once for each
		/// cached name that resolves during a replay.
		/// </summary>
		private readonly DomainFoundHandler _foundDomainCallback;

		/// <summary>
		/// Visited set for the domain walk, compared case-insensitively; it also holds names that
		/// failed to load, so they are not retried.
		/// </summary>
		private readonly HashSet<string> _analyzedDomains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Visited set for the forest walk, keyed by forest name; a null value marks a trust target
		/// that could not be opened.
		/// </summary>
		private readonly IDictionary<string, Forest> _analyzedForests = new Dictionary<string, Forest>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Built by this instance during a walk and published to the static cache only when the
		/// whole walk finishes without a fatal error.
		/// </summary>
		private readonly IDictionary<string, IList<string>> _forestToDomains = new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);
		
		// Since this is a relatively expensive operation, we cache the value of this after the first run
		private static IDictionary<string, IList<string>> _cachedForestToDomains = null;

		#endregion Implementation Members

		/// <summary>
		/// A null callback is accepted here and only surfaces when the first domain is reported.
		/// </summary>
		public GetDomainsScript(DomainFoundHandler foundDomainCallback)
		{
			_foundDomainCallback = foundDomainCallback;
		}

		/// <summary>
		/// The first Run in the process walks the directory; once the static cache is set, every
		/// later Run on any instance replays the cached names through the service instead.
		/// </summary>
		public void Run()
		{
			if(_cachedForestToDomains == null)
			{
				try
				{
					// Start with the current forest and its domains
					var forest = Forest.GetCurrentForest();

					// Analyze the domains of this forest
					foreach (Domain domain in forest.Domains)
					{
						try
						{
							// Passing the current forest files every domain reached through its
							// trusts under this forest's name.
							AnalyzeDomainRecursive(domain, forest);
						}
						catch (Exception domainException)
						{
							// Eat it on 1 domain walk
							Logger.TraceInfo("An error occurred walking the trusts of domain '{0}'\n{1}", domain.Name, domainException);
						}
					}

					// Try to get other forests in the current forest
					foreach (Forest otherForest in EnumerateOtherForests())
					{
						// A failure inside one forest stops the remaining domains of that forest
						// but not the other forests.
						try
						{
							// Analyze the domains of this forest
							foreach (Domain domain in otherForest.Domains)
							{
								// Domains already reached through the current forest's trusts are
								// skipped by the visited check, so they stay filed under the
								// forest that reached them first.
								AnalyzeDomainRecursive(domain, otherForest);
							}
						}
						catch (Exception forestException)
						{
							// Eat it on 1 forest
							Logger.TraceInfo("An error occurred enumerating domains in forest  '{0}'\n{1}", otherForest.Name, forestException);
						}
					}

					// Stores the reference itself, so the cache is the very dictionary this
					// instance filled; a walk where only single domains or forests failed still
					// counts as complete.
					_cachedForestToDomains = _forestToDomains; // now that we have completely built it, respond accordingly
				}
				catch(Exception e)
				{
					// A failure such as GetCurrentForest throwing leaves the cache null, so the
					// next Run walks again; domains already reported stay reported.
					Logger.TraceInfo("Fatal error occurred enumerating domains\n{0}", e);
				}
			}
			else
			{
				// If we already have the information we need, just parse it and return it
				foreach (string cachedDomainName in _cachedForestToDomains.SelectMany(cachedForestToDomain => cachedForestToDomain.Value))
				{
					try
					{
						// The cache holds only names that loaded on the original walk; each is
						// re-resolved here, and one that now fails is logged and skipped without
						// stopping the others.
						_foundDomainCallback(this, new FoundDomainArgs(ActiveDirectoryService.GetADDomainFromDomainName(cachedDomainName)));
					}
					catch (Exception e)
					{
						Logger.TraceInfo("Failed to resolve cached domain:  {0}\n{1}", cachedDomainName, e);
					}
				}
			}
		}

		/// <summary>
		/// Marks the name visited before anything else, so a null domain still blocks later
		/// attempts; a non-null domain needs a non-null forest because its name is filed under that
		/// forest.
		/// </summary>
		private void OnDomainFound(string name, Domain domainObject, Forest forestObject)
		{
			_analyzedDomains.Add(name);

			// If we failed to access the domain / retrieve the domain, it will be null
			if (domainObject != null)
			{
				// The callback runs before the name is filed, so if it throws, the domain is
				// marked visited but never reaches the forest map or the cache.
				_foundDomainCallback(this, new FoundDomainArgs(new ADDomainModel(domainObject)));

				IList<string> domainsOfForest;
				// Get-or-create: two domains d1 and d2 found under forest F give the entry F
				// mapped to the list [d1, d2].
				if(!_forestToDomains.TryGetValue(forestObject.Name, out domainsOfForest))
				{
					domainsOfForest = new List<string>();
					_forestToDomains.Add(forestObject.Name, domainsOfForest);
				}
				domainsOfForest.Add(domainObject.Name);
			}
		}

		/// <summary>
		/// Called after the current forest's domains are done; it fetches the current forest again
		/// and starts the forest-trust walk from it.
		/// </summary>
		private IEnumerable<Forest> EnumerateOtherForests()
		{
			Logger.TraceInfo("[Start] Enumerate Other Forests");

			// Start with the current forest
			Forest currentForest = Forest.GetCurrentForest();

			// Recursively enumerate all the trusts from this starting place
			AnalyzeForestRecursive(currentForest);

			// Drops the null placeholders for unreachable trusts and the current forest itself,
			// compared by name without regard to case.
			var otherForests = _analyzedForests.Values
				.Where(forest => (forest != null) && !forest.Name.Equals(currentForest.Name, StringComparison.OrdinalIgnoreCase))
				.ToList();

			Logger.TraceInfo("[End] Enumerate Other Forests");

			// Debug display
			Logger.TraceInfo("Found '{0}' valid other forest(s)", otherForests.Count());
			foreach (var forest in otherForests)
			{
				Logger.TraceInfo("  {0}", forest.Name);
			}
			
			// Returns the finished list, so Run's loop does not re-run the query.
			return otherForests;
		}

		/// <summary>
		/// Depth-first walk over forest trusts; recursion depth grows with the length of a trust
		/// chain.
		/// </summary>
		private void AnalyzeForestRecursive(Forest forest)
		{
			// If we have already done this forest...
			if (_analyzedForests.ContainsKey(forest.Name)) return;

			Logger.TraceInfo("Found forest: {0}", forest.Name);
			// Recording the forest before following its trusts stops cycles, such as A trusting B
			// and B trusting A, from recursing forever.
			_analyzedForests.Add(forest.Name, forest);

			try
			{
				// Analyze all the trust relationships
				foreach (TrustRelationshipInformation trust in forest.GetAllTrustRelationships())
				{
					// Parse the info
					if(!_analyzedForests.ContainsKey(trust.TargetName))
					{
						Logger.TraceInfo("Found forest-level trust");
						Logger.TraceInfo("Name: " + trust.TargetName);
						Logger.TraceInfo("Direction: " + trust.TrustDirection);
						Logger.TraceInfo("Type: " + trust.TrustType);

						try
						{
							// Get the forest and recursive down it.
							var dtrustedForest = Forest.GetForest(new DirectoryContext(DirectoryContextType.Forest, trust.TargetName));
							AnalyzeForestRecursive(dtrustedForest);
						}
						catch (Exception trustDomainException)
						{
							// Eat the exception on a trusted forest
							Logger.TraceInfo("Unable to access forest trust\n{0}", trustDomainException);

							// Throw a null onto the analyzed forests list for sake of completion for future callers
							if (!_analyzedForests.ContainsKey(trust.TargetName))
							{
								// The null placeholder prevents further attempts on this target
								// and is filtered out by EnumerateOtherForests.
								_analyzedForests.Add(trust.TargetName, null);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// A failure listing trusts leaves the forest itself recorded and any trusts
				// already followed intact.
				Logger.TraceInfo("An error occurred enumerating forest trust relationships for forest '{0}'\n{1}", forest.Name, e);
			}
		}
		/// <summary>
		/// Same depth-first pattern as the forest walk; every trusted domain is attributed to the
		/// forest passed in, not to the forest it belongs to.
		/// </summary>
		private void AnalyzeDomainRecursive(Domain domain, Forest forest)
		{
			// If we have already done this domain...
			if (_analyzedDomains.Contains(domain.Name)) return;

			Logger.TraceInfo("Found domain: {0}", domain.Name);
			// Reporting before the trusts are followed makes the callback order a depth-first
			// preorder.
			OnDomainFound(domain.Name, domain, forest);

			try
			{
				// Analyze all the trust relationships
				foreach (TrustRelationshipInformation trust in domain.GetAllTrustRelationships())
				{
					// Parse the info
					if(!_analyzedDomains.Contains(trust.TargetName))
					{
						Logger.TraceInfo("Found domain-level trust");
						Logger.TraceInfo("Name: " + trust.TargetName);
						Logger.TraceInfo("Direction: " + trust.TrustDirection);
						Logger.TraceInfo("Type: " + trust.TrustType);

						try
						{
							// Get the domain and recursive down it.
							var dtrustedDomain = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, trust.TargetName));
							AnalyzeDomainRecursive(dtrustedDomain, forest);
						}
						catch (Exception trustDomainException)
						{
							// Eat the exception on a trusted domain
							Logger.TraceInfo("Unable to access trust\n{0}", trustDomainException);

							// Throw a null onto the analyzed domain list for sake of completion for future callers
							if (!_analyzedDomains.Contains(trust.TargetName))
							{
								// A null domain only marks the name visited; no callback is made
								// and nothing is filed.
								OnDomainFound(trust.TargetName, null, forest);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.TraceInfo("An error occurred enumerating domain trust relationships for domain '{0}'\n{1}", domain.Name, e);
			}
		}

		private IActiveDirectoryService ActiveDirectoryService
		{
			// Resolved from the container on every access; nothing is kept here.
			get { return IoC.Resolve<IActiveDirectoryService>(); }
		}
	}

	/// <summary>
	/// Immutable carrier for the callback; Domain is set only by the constructor.
	/// </summary>
	public sealed class FoundDomainArgs 
	{
		public FoundDomainArgs(ADDomainModel domain)
		{
			Domain = domain;
		}

		public ADDomainModel Domain
		{
			get;
			private set;
		}
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
	/// <summary>
	/// A success has Account set and Error null, a failure has Error set and Account null;
	/// InputAccountName keeps the text the caller asked for so results can be keyed back to
	/// requests.
	/// </summary>
	public sealed class AccountLookupResult
	{
		public AccountLookupResult(string inputAccountName, ADAccountModel account)
		{
			if (inputAccountName == null) throw new ArgumentNullException("inputAccountName");
			if (account == null) throw new ArgumentNullException("account");

			InputAccountName = inputAccountName;
			Account = account;
		}

		public AccountLookupResult(string inputAccountName, string error)
		{
			if (inputAccountName == null) throw new ArgumentNullException("inputAccountName");
			if (error == null) throw new ArgumentNullException("error");

			InputAccountName = inputAccountName;
			Error = error;
		}

		public string InputAccountName { get; private set; }
		public string Error { get; private set; }
		public ADAccountModel Account { get; private set; }
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
	internal sealed class UserAccountSearcher : AccountSearcher
	{
		private readonly bool _includeUserGroups;

		internal UserAccountSearcher(IEnumerable<string> users, bool includeUserGroups)
			: base(users)
		{
			_includeUserGroups = includeUserGroups;
		}

		/// <summary>
		/// SecurityIdentifier throws on text that is not in SID string form, and that exception
		/// selects the sAMAccountName clause instead.
		/// </summary>
		protected override string GetAccountLdapComparer(string name)
		{
			// First check if the user passed in a SID
			try
			{
				// Value re-emits the parsed SID in its canonical string form.
				return String.Format(CultureInfo.InvariantCulture, "({0}={1})", ObjectSid, new SecurityIdentifier(name).Value);
			}
			catch (Exception)
			{
				return String.Format(CultureInfo.InvariantCulture, "({0}={1})", SamName, EscapeLdapFilterValue(name));
			}
		}

		/// <summary>
		/// Escapes the LDAP filter special characters as backslash plus two hex digits, for example
		/// "a*b(c)" becomes "a\2ab\28c\29"; a null input returns null.
		/// </summary>
		private static string EscapeLdapFilterValue(string value)
		{
			if (value == null) return null;

			var builder = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': builder.Append("\\5c"); break;
					case '*': builder.Append("\\2a"); break;
					case '(': builder.Append("\\28"); break;
					case ')': builder.Append("\\29"); break;
					case '\0': builder.Append("\\00"); break;
					default: builder.Append(c); break;
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Being an iterator, nothing runs until the first MoveNext; results are first indexed by
		/// SID and by sAMAccountName, then each requested account is matched in order.
		/// </summary>
		protected override IEnumerable<InternalLookupResult> MatchResultsToRequests(IEnumerable<SearchResult> results, IEnumerable<Account> accountNames)
		{
			var foundAccounts = new Dictionary<string, SearchResult>(StringComparer.OrdinalIgnoreCase);
			var foundSamAccounts = new Dictionary<string, SearchResult>(StringComparer.OrdinalIgnoreCase);

			foreach(var result in results)
			{
				if(result.Properties["objectSid"].Count > 0)
				{
					var sidString = GetSidString((byte[])result.Properties["objectSid"][0]);
					// A second result with the same SID makes Add throw an ArgumentException.
					foundAccounts.Add(sidString, result);
				}

				if(result.Properties["sAMAccountName"].Count > 0)
				{
					var name = result.Properties["sAMAccountName"][0].ToString();
					// Two results with the same sAMAccountName, compared without regard to case,
					// abort the whole match rather than only this name.
					if(foundSamAccounts.ContainsKey(name))
					{
						throw new UserInMultipleDomainsException(name);
					}
					foundSamAccounts.Add(name, result);
				}
			}

			foreach(var account in accountNames)
			{
				// Only the name part from GetAccount is matched; the first part, such as a domain,
				// plays no role here.
				var accountName = account.AccountName;
				SearchResult actualResult;
				// The sAMAccountName index is tried first; the SID index is keyed by the canonical
				// SID string, so the fallback finds only input written in that form.
				if(!foundSamAccounts.TryGetValue(accountName, out actualResult))
				{
					foundAccounts.TryGetValue(accountName, out actualResult);
				}

				if(actualResult != null)
				{
					InternalLookupResult lookupResult;
					try
					{
						var sid = actualResult.Properties["objectSid"].Count > 0
									? GetSidString((byte[])actualResult.Properties["objectSid"][0])
									: null;

						var samName = GetSamName(actualResult);
						// Falls back to the sAMAccountName when the result has no Name value.
						var name = actualResult.Properties["Name"].Count > 0
									? actualResult.Properties["Name"][0].ToString()
									: samName;

						Logger.TraceInfo("Found {0} : {1} {2}", accountName, samName, name);
						lookupResult = new InternalLookupResult(account, new ADAccountModel(sid, name, samName));
					}
					catch (Exception e)
					{
						// An exception while building the model still yields a result with a null
						// account, so the remaining requests keep matching.
						Logger.TraceError("Exception when generating account lookup result for '{0}' : {1}", account, e);
						lookupResult = new InternalLookupResult(account, null);
					}
					yield return lookupResult;
				}
				else
				{
					Logger.TraceInfo("Failed to find {0}", accountName);
					// Unmatched names yield a null account instead of being left out.
					yield return new InternalLookupResult(account, null);
				}
			}
		}

		private static string GetSidString(byte[] sid)
		{
			// Offset 0 reads the binary SID from the start of the attribute bytes.
			return new SecurityIdentifier(sid, 0).Value;
		}

		protected override Account GetAccount(string account)
		{
			// Format of user provided account names
			//   Domain\Username
			//   Username@Domain
			//   Username

			int index = account.IndexOf('\\');
			if(index != -1)
			{
				return new Account(account.Substring(0, index), account.Substring(index + 1));
			}

			index = account.IndexOf('@');
			if(index != -1)
			{
				return new Account(account.Substring(index + 1), account.Substring(0, index));
			}

			return new Account(null, account);
		}

		protected override string GetCategoryFilter()
		{
			// Without groups only person-category user objects match; with groups, group-category
			// objects are OR-ed in.
			if(!_includeUserGroups)
			{
				return "(&(objectCategory=person)(objectClass=user))";
			}
			
			return "(|(&(objectCategory=person)(objectClass=user))(objectCategory=group))";
		}
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
	public sealed class UserAccountsLookupScript
	{
		private readonly IEnumerable<string> _userStrings;
		/// <summary>
		/// False unless the two-argument constructor is used.
		/// </summary>
		private readonly bool _allowGroups;

		public UserAccountsLookupScript(IEnumerable<string> userStrings)
		{
			_userStrings = userStrings;
		}

		public UserAccountsLookupScript(IEnumerable<string> userStrings, bool allowGroups)
		{
			_userStrings = userStrings;
			_allowGroups = allowGroups;
		}

		public IDictionary<string, AccountLookupResult> Run()
		{
			// The names are passed through unchecked, and each call runs a new lookup.
			return AccountSearcher.LookupAccounts(_userStrings, _allowGroups);
		}
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils
{
	public interface IServiceSummary
	{
		string FriendlyName { get; }
		string Url { get; }
		string ServiceId { get; }
		string IISSiteName { get; }
		string IISVirtualPath { get; }
		bool IsIISProtectedWithSSL { get; }
		ICertificateStatus IISCertificate { get; }
		ICertificateStatus SecurityKeysContainer { get; }
		string TokenCertificateId { get; }
		string TokenIssuerUrl { get; }
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils
{
	/// <summary>
	/// Implicit values run from 0 to 3 in the listed order.
	/// </summary>
	public enum StatusType
	{
		Ok,
		Information,
		Warning,
		Error
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
	/// <summary>
	/// Unknown is 0, so it is also the default value of this enum.
	/// </summary>
	public enum ADDirectoryEntryType
	{
		Unknown = 0,
		Configuration = 1,
		Container = 2,
		Country = 3,
		Domain = 4,
		DomainDns = 5,
		Locality = 6,
		MsmqQueue = 7,
		NtdsService = 8,
		Organization = 9,
		OrganizationalUnit = 10,
		Server = 11,
		ServersContainer = 12,
		SitesContainer = 13,
		Subnet = 14,
		SubnetContainer = 15,
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService
{
	/// <summary>
	/// GetDomainsScript invokes this synchronously, passing itself as sender.
	/// </summary>
	public delegate void DomainFoundHandler(object sender, FoundDomainArgs args);

	public interface IActiveDirectoryService
	{
		#region Domains

		IEnumerable<ADDomainModel> GetLocalDomains();

		ADDomainModel GetCurrentDomain();
		ADDomainModel GetComputerDomain();
		void GetAllDomains(DomainFoundHandler foundDomainHandler);
		/// <summary>
		/// GetDomainsScript uses this to re-resolve each cached domain name during a replay.
		/// </summary>
		ADDomainModel GetADDomainFromDomainName(string domainName);

		IEnumerable<ADDirectoryEntryModel> GetChildItems(ADDirectoryEntryModel domain);

		#endregion Domains

		#region Computers

		IDictionary<string, AccountLookupResult> LookupComputers(IEnumerable<string> computerStrings);
		IDictionary<string, AccountLookupResult> LookupUsers(IEnumerable<string> userStrings);
		IDictionary<string, AccountLookupResult> LookupUsersAndGroups(IEnumerable<string> userStrings);
		ADDirectoryEntryModel GetDefaultLocationForNewComputers();
		ADDirectoryEntryModel GetDefaultLocationForNewComputers(ADDomainModel domain);
		bool CanCurrentUserCreateAccountsInSpecifiedContainer(string containerDN);
		bool CanCurrentUserCreateAccountsInSpecifiedContainer(ADDirectoryEntryModel directoryEntry);
		IDictionary<string, AccountLookupResult> CheckComputerAccounts(IEnumerable<ADAccountModel> accounts);
		IDictionary<string, AccountLookupResult> CheckComputerAccounts(IEnumerable<string> accountReferences);
		IDictionary<string, AccountLookupResult> CheckUserAccounts(IEnumerable<string> accountReferences);
		IDictionary<string, AccountLookupResult> CheckUserAndGroupAccounts(IEnumerable<string> accountReferences);
		bool IsCurrentUserADomainUser();
		bool IsCurrentMachineADomainMachine();
		bool IsAccountSidLocal(string sid);
		bool IsAccountSidBuiltInGroup(string sid);
		#endregion Computers
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
	public enum CertificateUsage
	{
		WebSiteCertificate,
		TrustedIssuerServiceCertificate,
		RelyingPartyServiceCertificate,
		Other
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
	/// <summary>
	/// Exposes both display strings and the raw X509Certificate2 together with its encoded bytes.
	/// </summary>
	public interface ICertificate
	{
		#region Implementation Properties

		string FriendlyName { get; }
		string IssuedTo { get; }
		string Host { get; }
		string IssuedBy { get; }

		bool IsValid { get; }
		/// <summary>
		/// Nullable, so a certificate can report no invalidity reason at all.
		/// </summary>
		InvalidCertificateReason? InvalidReason { get; }

		TimeSpan TimeBeforeExpired { get; }
		DateTime ExpiryDate { get; }
		DateTime NotValidBeforeDate { get; }
		string ExpirationDateString { get; }
		string EffectiveDateString { get; }
		string Thumbprint { get; }

		#endregion Implementation Properties

		#region Implementation Methods

		/// <summary>
		/// Takes a native window handle, which the display can use as its owner window.
		/// </summary>
		void DisplayCertificateProperties(IntPtr window);

		#endregion Implementation Methods
		
		X509Certificate2 RawCertificate { get; }
		void Import(byte[] rawData);
		byte[] RawData { get; }
	}

    public interface ICertificateStatus
    {
        string FriendlyName { get; }
        bool IsCertificateExpired { get; }
        bool IsCertificateAboutToExpire { get; }
        string ExpirationDateString { get; }
    }
}
namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
	public enum InvalidCertificateReason
	{
		Other,
		FailedCertificateChainVerification,
		CertificateExpired,
		CertificateNotYetValid,
		NoAccessToPrivateKey,
		KeySizeTooSmall
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.Comparers
{
	/// <summary>
	/// The attribute skips the runtime security stack walk on calls into this class; StrCmpLogicalW
	/// compares digit runs by numeric value, so "file2" sorts before "file10", and returns a
	/// negative, zero or positive result.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	static class SafeNativeMethods
	{
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern int StrCmpLogicalW(string psz1, string psz2);
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.IIS
{
	public enum Protocol
	{
		HTTP, 
		HTTPS,
		Unsupported
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
	public interface ILogger
	{
		/// <summary>
		/// The event-log style methods take an event id, while the Trace methods take only a
		/// message.
		/// </summary>
		void LogException(Exception ex, string message, int eventId);

		void Error(string message, int eventId);

		void Warning(string message, int eventId);

		void Info(string message, int eventId);

		void TraceError(string message);

		void TraceInfo(string message);

		void TraceException(Exception exception, string message);

		void TraceWarning(string message);
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.Registry
{
	public interface IRegistryHelper
	{
		string GetStringFromLocalMachine(string keyPath, string valueName);
		/// <summary>
		/// Returns a nullable int, unlike the bool getter, which takes a default value instead.
		/// </summary>
		int? GetIntFromLocalMachine(string keyPath, string valueName);
		bool GetBoolFromLocalMachine(string keyPath, string valueName, bool defaultValue);
		IList<string> GetSubKeyNamesFromLocalMachine(string keyPath);
		IList<string> GetValueNamesFromLocalMachine(string keyPath);
	}
}
namespace Obrotro.DeliveryServices.Admin.Utils.Types
{
	public interface IAssemblyHelper
	{
		/// <summary>
		/// TA is constrained to attribute types and TO to reference types; objects come back as an
		/// IList of TO.
		/// </summary>
		IList<TO> GetAttributedObjectsFromAssembly<TA, TO>(string assemblyPath, Predicate<Type> predicate)
			where TA : Attribute
			where TO : class;
	}
}
