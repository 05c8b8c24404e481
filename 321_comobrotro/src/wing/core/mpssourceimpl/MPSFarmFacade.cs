/*
 * Runs each request that the web tier makes to one configured farm (credential checks, app and
 * icon enumeration, launch addressing, session reconnect, disconnect and logoff, desktop power-off
 * and subscriptions) against a pool of MPSService connections built in the constructor. The
 * retrying methods take a fresh ServiceSelector per request and loop. Each pass gets the next
 * service and builds and runs one transaction. A WireException marks that service failed and moves
 * on, while a CharlotteErrorUnspecified reply moves on without marking it. When the selector runs
 * dry, HandleAllServicesFailed throws a SourceUnavailableException whose message depends on
 * whether every attempt was a leasing-mode failure. After each attempt the transaction reports
 * into the shared LeasingStatusTracker, and capabilities from DiscoverCapabilities decide which
 * request options are sent. Health checks separately update each service's failed flag, zone list
 * and cloud-outage flag, which MatchZones later reads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Obrotro.DeliveryServices.Authentication.CredentialSecurity;
using Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;
using Obrotro.DeliveryServices.ServiceLocator;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Obrotro.DeliveryServices.Web.Helpers;
using com.obrotro.authentication.tokens;
using com.obrotro.wi.config;
using com.obrotro.wi.types;
using com.obrotro.wing;
using com.obrotro.wing.core.HealthStatus;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.core.xmlclient.transactions;
using com.obrotro.wing.core.xmlclient.transactions.admin;
using com.obrotro.wing.core.xmlclient.transactions.machinecontrol;
using com.obrotro.wing.core.xmlclient.transactions.nfuse;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using com.obrotro.wing.util.leasing;
using com.obrotro.wing.util.serviceselector;
using Private.Logging;
using System.Collections.ObjectModel;
using App = com.obrotro.wing.core.xmlclient.types.App;
using SubscriptionState = com.obrotro.wing.types.SubscriptionState;

namespace com.obrotro.wing.core.mpssourceimpl
{
	/// <summary>
	/// This class implements all transactions with a collection of load-balanced MPS servers as a thin
	/// business logic layer above the core xmlclient.
	///
	/// The operation of this class is fairly closely tied to the implementation of the core xmlclient
	/// and core transactions, which is (regrettably) not very well documented.
	///
	/// It is also learns various properties of farms and services (such as service capabilities, and zone
	/// memberships).  To avoid re-asking the MPS for information we already know, much of this
	/// information is lazily cached and updated when there are opportunities to do so.
	/// </summary>
	public class MPSFarmFacade
	{
		private static readonly Tracer Tracer = WingTraceHelper.Tracer;

		/// <summary>
		/// Passed as the chunk size when FindPublishedItemDetails and FindPublishedItemIcons split
		/// the app names into separate requests.
		/// </summary>
		public static readonly int MAX_APPNAMES_PER_REQUEST = 10;

		/// <summary>
		/// Static, so every facade in the process shares it. It holds the zone IDs already reported
		/// as missing by WriteMissingCcWarningIfNecessary, which keeps the private-log warning to
		/// one per newly missing zone. Nothing in this class removes entries.
		/// </summary>
		private static ConcurrentBag<string> allMissingZoneIds = new ConcurrentBag<string>();

		/// <summary>
		/// Extra client type added to applist requests only when the service reports
		/// WILDCARD_CLIENT_TYPES, after the configured clientTypeStrings.
		/// </summary>
		private const string AllApplicationsClientTypePattern = "application/*";

		/// <summary>
		/// Prefix of every ID produced by CreateUniqueDeviceId.
		/// </summary>
		private const string DEVICEID_PREFIX = "SF_";

		/// <summary>
		/// Encoding name sent with encrypted VDA logon data, matching the ToBase64 conversion done
		/// in EncryptVdaLogonData.
		/// </summary>
		private const string Base64EncodingLabel = "Base64";

		private readonly MPSFarmConfig farmConfig;
		private readonly GlobalConfiguration globalConfig;

		private readonly ServicePool<MPSService> servicePool;
		/// <summary>
		/// Client type names sent in every applist request. They are fixed in the constructor from
		/// the configured client types, and "content" is always the last entry.
		/// </summary>
		private readonly string[] clientTypeStrings;

		/// <summary>
		/// True only when ICA_30 itself is configured. When it is false, reconnect, disconnect and
		/// logoff return their empty or true results without contacting any service.
		/// </summary>
		private readonly bool allowSessionTransactions;

		/// <summary>
		/// True when RADE is configured; adds the "rade-offline-mode" attribute to the user's app
		/// enumeration.
		/// </summary>
		private readonly bool streaming;

		/// <summary>
		/// Lazy cache for IsWorkflowSupported. It is null until the first call, then holds the
		/// answer from the first service that responded; nothing resets it.
		/// </summary>
		private bool? isWorkflowSupported;

		/// <summary>
		/// Transaction settings handed to every transaction built here; set in the constructor and
		/// cleared by Dispose.
		/// </summary>
		private IOConfig IOConfig { get; set; }

		/// <summary>
		/// Validates the three required arguments, derives the client type list and the two feature
		/// flags from the global configuration, then builds the I/O settings, leasing tracker and
		/// service pool. The null checks sit outside the try, so they surface as
		/// ArgumentNullException. Any ArgumentException raised while building IOConfig, the tracker
		/// or the pool becomes a ConfigurationException naming the farm. isAllowed is handed to the
		/// pool unchanged.
		/// </summary>
		public MPSFarmFacade(MPSFarmConfig farmConfig, GlobalConfiguration globalConfig, StaticEnvironmentAdaptor env, Func<MPSService, bool> isAllowed)
		{
			if (farmConfig == null)
			{
				throw new ArgumentNullException("farmConfig");
			}

			if (globalConfig == null)
			{
				throw new ArgumentNullException("globalConfig");
			}

			if (env == null)
			{
				throw new ArgumentNullException("env");
			}

			this.farmConfig = farmConfig;
			this.globalConfig = globalConfig;

			// Copy of the configured client types, used only for the Contains and Count checks
			// below.
			List<ClientType> feedClientTypes = new List<ClientType>(globalConfig.ClientTypes);

			List<string> clientTypeStrings;

			// Worked mapping: {RDP} gives ["rdp","content"]. {ICA_30, RADE} gives
			// ["ica30","rade","content"]. {RDP, RADE} also gives ["ica30","rade","content"],
			// because RDP mixed with other types adds "ica30". An empty list gives just
			// ["content"].
			if (feedClientTypes.Contains(ClientType.RDP) && feedClientTypes.Count == 1)
			{
				// When proxying RDP only ever include RDP apps into the farm requests
				clientTypeStrings = new List<string> { "rdp" };
			}
			else
			{
				clientTypeStrings = new List<string>();

				// Add ICA only if either ICA or RDP is requested (if RDP is requested we only
				// include the RDP apps in the farm data, not the ICA apps)
				if (feedClientTypes.Contains(ClientType.ICA_30) || feedClientTypes.Contains(ClientType.RDP))
					clientTypeStrings.Add("ica30");
				if (feedClientTypes.Contains(ClientType.RADE))
					clientTypeStrings.Add("rade");
			}

			// always include the "content" client type as this is needed to recognize
			// content items.  This wasn't needed in the 2.1 or 3.0 versions of the
			// Web Interface because of the existence of the X-CNTT header.
			clientTypeStrings.Add("content");

			this.clientTypeStrings = clientTypeStrings.ToArray();

			// Session transactions need ICA_30 itself; RDP causing "ica30" to be added to the type
			// list does not turn them on.
			allowSessionTransactions = feedClientTypes.Contains(ClientType.ICA_30);
			streaming = feedClientTypes.Contains(ClientType.RADE);

			try
			{
				IOConfig = new IOConfig(globalConfig, env);

				// With no connections, neither LeasingStatusTracker nor servicePool is created and
				// both stay null; the LeasingStatus property then reports Working.
				if (farmConfig.Connections.Count > 0)
				{
					// One MPSServiceImpl per configured connection, in configuration order; the
					// tracker and the pool receive the same list.
					List<MPSService> allServices = farmConfig.Connections.Select(c => (MPSService)new MPSServiceImpl(c)).ToList();

					// UseLoadBalancing selects a load-balancing selector; otherwise services are
					// tried in failover order.
					ServiceSelectorType type = farmConfig.UseLoadBalancing
													? ServiceSelectorType.LoadBalancer
													: ServiceSelectorType.Failover;

					LeasingStatusTracker = new LeasingStatusTracker<MPSService>(globalConfig.LeasingConfiguration, allServices);

					// With background health polling enabled, the recheck for a farm whose
					// services have all failed uses FailedServerBypassDuration; otherwise it uses
					// AllFailedBypassDuration.
					TimeSpan allServicesFailedRecheckDuration = globalConfig.BackgroundHealthCheckPollingEnabled
																	? farmConfig.FailedServerBypassDuration
																	: farmConfig.AllFailedBypassDuration;
					// The pool also receives the per-server bypass time, the isAllowed filter, the
					// leasing tracker and MaxFailedServersPerRequest; how these limit selection is
					// decided inside ServicePool.
					servicePool = new ServicePool<MPSService>(type, allServices, farmConfig.FailedServerBypassDuration
																, allServicesFailedRecheckDuration, isAllowed, LeasingStatusTracker
																, farmConfig.MaxFailedServersPerRequest);
				}
			}
			catch (ArgumentException)
			{
				// The original ArgumentException is not kept as an inner exception; only the
				// localised farm message is thrown.
				throw new com.obrotro.wi.config.ConfigurationException(MPSSourceLocaliser.GetInvalidFarmConfigMessage(farmConfig.Name));
			}
		}

		/// <summary>
		/// Matches the service against the app zones. A matching service service need to have a farm
		/// membership(zone) at least one of app zone. We can say farm zone match app zone. If there is
		/// no service has matching farm[zone<->app zone] membership. Legacy controller without zone
		/// membership are allowed. Otherwise, either service with the same match or service in cloud
		/// outage mode are allowed for user login
		/// </summary>
		/// <param name="allServices"></param>
		/// <param name="service">The service to match with</param>
		/// <param name="appZones">All the app preferred zones</param>
		/// <returns>true if there is zone matches between service and all app zones, or if no matching
		/// service, the given service is legacy farm or in cloud outage. Otherwise false.</returns>
		public static bool MatchZones(ServicePool<MPSService> allServices, MPSService service, List<string> appZones)
		{
			// Decides whether a launch may use this service given the app's preferred zones.
			// Worked case: app zones are [Z1]. S1 lists [Z1] and is online and healthy; S2 lists
			// [Z2] and is in cloud outage. For S1 the loop returns true. For S2, Z1 has a healthy
			// online service, so the outage service skips it and the loop ends;
			// PreferredCcConfigured is then true and the result is false.
			if (service == null)
			{
				WingTraceHelper.NetworkTracer.WriteError("MatchZones : null service ");
				return false;
			}

			List<string> serviceZones = service.ZoneIds;

			// A null or empty list on either side counts as legacy and matches every service,
			// including one in outage mode.
			if (serviceZones.IsNullOrEmpty() || appZones.IsNullOrEmpty())
			{
				// App with legacy preference, match with any service
				WingTraceHelper.NetworkTracer.WriteVerbose("MatchZones : legacy app or legacy controller ");
				return true;
			}

			WingTraceHelper.NetworkTracer.WriteVerbose("MatchZones : checking connector {0} [ {1} ] and app zone {2}",
												serviceZones.ToArrayString(), service.InCloudOutageMode ? "LHC" : "online", appZones.ToArrayString());
			// Per app zone, first check whether some non-failed, online service lists it. If so,
			// an outage service skips the zone, while any other service matches at once even if it
			// does not list the zone itself. If no such service exists, this service matches only
			// by listing the zone.
			foreach (var zone in appZones)
			{
				var preferredCcRegistered = allServices.AllServices
					.Any(mps => !allServices.isFailed(mps) && !mps.InCloudOutageMode && !mps.ZoneIds.IsNullOrEmpty() && mps.ZoneIds.Contains(zone));
				if (preferredCcRegistered && service.InCloudOutageMode)
				{
					continue;
				}
				if (preferredCcRegistered || serviceZones.Contains(zone))
				{
					return true;
				}
			}

			// right now, service has zones set and either there is non matching service or service
			// is in cloudOutage mode. Before test it, check legacy case
			if (!PreferredCcConfigured(allServices, appZones))
			{
				// We will allow either legacy service or service in outage mode
				if (!service.InCloudOutageMode)
				{
					// No non-failed service lists any app zone, so an online service is allowed
					// even though its zones do not match.
					return true;
				}

				// Check cloud outage mode
				if (allServices.AllServices.All(mps => allServices.isFailed(mps) || mps.InCloudOutageMode))
				{
					// An outage service is allowed only when every service in the pool is failed
					// or in outage, so no healthy online service exists.
					return true;
				}
			}

			// Reached with a false result when a non-failed service lists one of the app zones, or
			// when this service is in outage while some other service is neither failed nor in
			// outage.
			return false;
		}

		/// <summary>
		/// True when at least one non-failed service, online or in outage, lists at least one of
		/// the app zones; services with no zones never count.
		/// </summary>
		private static bool PreferredCcConfigured(ServicePool<MPSService> allServices, List<string> appZones)
		{
			return allServices.AllServices.Any(mps =>
				!allServices.isFailed(mps) && !mps.ZoneIds.IsNullOrEmpty() && mps.ZoneIds.Intersect(appZones).Any());
		}

		/// <summary>
		/// Logs when no healthy service covers the app's zones although the farm does have zoned
		/// services. Worked case: app zones [Z1, Z2] and healthy service zones [Z3]. The
		/// information trace is written on every call, but the private-log warning only for zones
		/// not yet in allMissingZoneIds. That set then records Z1 and Z2, so a later call with the
		/// same zones writes no warning.
		/// </summary>
		private void WriteMissingCcWarningIfNecessary(List<string> appZones)
		{
			if (appZones.IsNullOrEmpty())
			{
				return;
			}

			// Nothing to report when each service is either failed or has no zones.
			if (servicePool.AllServices.All(mps => servicePool.isFailed(mps) || mps.ZoneIds.IsNullOrEmpty()))
			{
				return; //farm is down or all legacy CC
			}

			if (!PreferredCcConfigured(servicePool, appZones))
			{
				WingTraceHelper.LaunchTracer.WriteInformation(
					"WriteMissingCcWarningIfNecessary - Connectors of zone {0} are not found from Store Controller list",
					appZones.ToArrayString());

				//If this zone was not missing previously log warning
				if (appZones.Except(allMissingZoneIds).Any())
				{
					WingPrivateLogger.LogRequiredZonesFailedOrMissingFromConfiguration(appZones.ToArrayString());
					//Add missing zones to previous missing set
					appZones.Except(allMissingZoneIds).ToList().ForEach(zone => allMissingZoneIds.Add(zone));
				}
			}
		}

		/// <summary>
		/// Set in the constructor when the farm has connections and null otherwise. It is passed to
		/// capability discovery and to each transaction's UpdateLeasingStatus.
		/// </summary>
		public LeasingStatusTracker<MPSService> LeasingStatusTracker { get; private set; }
		
		/// <summary>
		/// Best status across the farm's services from the tracker, or Working when the farm has no
		/// tracker.
		/// </summary>
		public LeasingStatus LeasingStatus
		{
			get
			{
				if (LeasingStatusTracker != null)
				{
					return LeasingStatusTracker.GetBestStatus();
				}
				return LeasingStatus.Working;
			}
		}

		/// <summary>
		/// Validates the token through CheckAccessTokenImpl with a checker that prefers a separate
		/// credentials-validation request, which also reports password-expiry warnings.
		/// </summary>
		public AccessTokenValidity CheckAccessTokenWithExpiry(AccessToken accessToken)
		{
			return CheckAccessTokenImpl(new MPSAccessTokenCheckWithExpiry("checkAccessTokenWithExpiry", accessToken, this));
		}

		/// <summary>
		/// Same check through the async retry loop, awaiting the checker's CheckAccessAsync.
		/// </summary>
		public async Task<AccessTokenValidity> CheckAccessTokenWithExpiryAsync(AccessToken accessToken)
		{
			return await CheckAccessTokenImplAsync(new MPSAccessTokenCheckWithExpiry("checkAccessTokenWithExpiry", accessToken, this));
		}

		/// <summary>
		/// Validates the token and, on success, writes the user SID and group SIDs returned by the
		/// service into it. Services lacking either required capability are treated as failed and
		/// skipped.
		/// </summary>
		public AccessTokenValidity CheckAccessTokenWithAccountInfo(SIDBasedToken accessToken)
		{
			return CheckAccessTokenImpl(new MPSAccessTokenCheckWithAccountInfo("checkAccessTokenWithAccountInfo", accessToken, this));
		}

		public async Task<AccessTokenValidity> CheckAccessTokenWithAccountInfoAsync(SIDBasedToken accessToken)
		{
			return await CheckAccessTokenImplAsync(new MPSAccessTokenCheckWithAccountInfo("checkAccessTokenWithAccountInfo", accessToken, this));
		}

		/// <summary>
		/// Fills in SIDs for a token that is not password based, using a user-identity request. A
		/// PasswordBasedToken is rejected with ArgumentOutOfRangeException before any service is
		/// contacted. An unknown user yields a FAILED validity rather than an exception.
		/// </summary>
		public async Task<AccessTokenValidity> GetFillInUserIdentityInfo(SIDBasedToken token)
		{
			if (token is PasswordBasedToken)
			{
				throw new ArgumentOutOfRangeException("token");
			}

			return await CheckAccessTokenImplAsync(new FillInUserIdentityInfo("FillInUserIdentityInfo", token, this));
		}

		/// <summary>
		/// Looks up full account information for the given accounts, trying services in selector
		/// order until one returns a non-null map. A 405 or bad-request wire error leaves the
		/// service unmarked, other wire errors mark it failed, and a TransactionStatusException is
		/// only logged; in each case the loop moves to the next service. Lookup failures for
		/// individual domains are logged but do not fail the call.
		/// </summary>
		public Dictionary<AccountInformation, FullAccountInfo> GetFullAccountInfo(IEnumerable<AccountInformation> accountInfos)
		{
			ServiceSelector<MPSService> ss = GetServiceSelector();

			MPSService mpsService = null;
			Dictionary<AccountInformation, FullAccountInfo> fullAccountInfoMap = null;
			AccountInfoTransaction t = null;

			// iServicesTried counts loop passes and is reported when the selector runs out of
			// services.
			for (int iServicesTried = 0; fullAccountInfoMap == null; iServicesTried++)
			{
				try
				{
					mpsService = ss.getService(true);

					if (mpsService != null)
					{
						t = new AccountInfoTransaction(IOConfig, mpsService, null, accountInfos);

						t.Transact();

						LogAccountLookupErrors(t, mpsService.ConnectionConfig.GetFriendlyLocationString());

						fullAccountInfoMap = t.FullAccountInfoMap;
					}
					else
					{
						// The selector has no services left, so the farm is reported unavailable
						// with the number of passes made.
						string farmName = farmConfig.Name;
						WingPrivateLogger.LogAllXmlServicesFailed(farmName, iServicesTried);
						throw new SourceUnavailableException(MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmName));
					}
				}
				catch (WireException e)
				{
					e.logException(t);
					WingTraceHelper.NetworkTracer.WriteError("GetFullAccountInfo - WireException: {0}", e.Message);
					if (e.isEqual("HttpErrorPacket405") || e.isEqual("CharlotteErrorBadRequest"))
					{
						// Available servers do not support this transaction
						// try again on separate connection
					}
					else
					{
						ss.markFailed(mpsService);
					}
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("GetFullAccountInfo: {0}", e);
					e.logException(t, null);
				}
				finally
				{
					// UpdateLeasingStatus skips the update when no transaction has been built yet.
					UpdateLeasingStatus(mpsService, t);
				}
			}

			return fullAccountInfoMap;
		}

		/// <summary>
		/// Writes one line per failed lookup in the form "domain (cause)", reading each object[]
		/// entry through the index enum, and sends all lines as one private-log entry with the
		/// service's location. Example: two failures produce "D1 (C1)" and "D2 (C2)" between a
		/// leading newline and a trailing blank line. Returns without logging when the list is
		/// empty.
		/// </summary>
		private static void LogAccountLookupErrors(AccountInfoTransaction accountInfoTransaction, string friendlyLocationString)
		{
			List<object[]> lookupFailures = accountInfoTransaction.LookupFailures;

			if (lookupFailures.Count == 0)
				return;

			StringBuilder sb = new StringBuilder(Environment.NewLine);
			foreach (object[] lookupFailure in lookupFailures)
			{
				sb.Append(lookupFailure[(int)AccountInfoTransaction.LookupFailuresEntriesIndex.DOMAIN]);
				sb.Append(" (");
				sb.Append(lookupFailure[(int)AccountInfoTransaction.LookupFailuresEntriesIndex.XMLCAUSE]);
				sb.AppendLine(")");
			}
			sb.AppendLine();

			WingPrivateLogger.LogFailedToRetrieveAccountInfo(friendlyLocationString, sb.ToString());
		}

		/// <summary>
		/// Reports to the trace and the private log that logon data was available but the chosen
		/// service lacks ACCEPT_REMOTE_CREDENTIALS, so the launch goes ahead without it.
		/// </summary>
		private static void LogVdaLogonDataNotAccepted(string friendlyLocationString)
		{
			WingTraceHelper.NetworkTracer.WriteWarning("Vda Logon data was supplied, but service: {0} does not accept Vda logon data.", friendlyLocationString);
			WingPrivateLogger.LogVdaLogonDataNotAccepted(friendlyLocationString);
		}

		/// <summary>
		/// Shared retry loop for all token checks: the checker performs the request on each
		/// service, and this loop handles failures. Wire errors mark the service failed.
		/// CharlotteErrorUnspecified moves on without marking it and records whether the reply was
		/// leasing mode. Any other TransactionStatusException goes to the checker, whose mapped
		/// result ends the loop. When the selector is exhausted, HandleAllServicesFailed throws.
		/// </summary>
		public AccessTokenValidity CheckAccessTokenImpl(MPSAccessTokenChecker checker)
		{
			AccessTokenValidity result = null;
			Exception lastException = null;

			ServiceSelector<MPSService> xmlServiceSelector = GetServiceSelector();
			MPSService mpsService = null;

			// Starts true and is ANDed with each pass's leasing flag, so it stays true only while
			// every pass so far was a leasing-mode unspecified error. Example: a leasing failure
			// then a wire error gives true, then false.
			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (result == null)
			{
				bool isLeasingFailure = false;

				try
				{
					mpsService = xmlServiceSelector.getService(true);

					if (mpsService != null)
					{
						result = checker.CheckAccess(mpsService);
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("{0}: {1}", checker.MethodName, e);
					lastException = e;
					xmlServiceSelector.markFailed(mpsService);
					// GetLastTransaction may return null, or an earlier request, when the checker
					// threw before building one; the logger accepts null.
					LogXmlServiceFailedException(checker.GetLastTransaction(), e);
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("{0}: {1}", checker.MethodName, e);
					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;

						ParsedTransaction transaction = checker.GetLastTransaction();

						LogUnspecifiedError(transaction, e);

						// Only this branch can set isLeasingFailure, which selects the
						// leasing-specific message in HandleAllServicesFailed.
						isLeasingFailure = transaction.IsLeasing();
					}
					else
					{
						// The checker maps the status to a validity result, which ends the loop,
						// or throws.
						result = checker.CatchTransactionStatusException(e);
					}
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			return result;
		}

		/// <summary>
		/// Async twin of CheckAccessTokenImpl with the same failure handling. Only the checker call
		/// is awaited; service selection and marking stay synchronous.
		/// </summary>
		public async Task<AccessTokenValidity> CheckAccessTokenImplAsync(MPSAccessTokenChecker checker)
		{
			AccessTokenValidity result = null;
			Exception lastException = null;

			ServiceSelector<MPSService> xmlServiceSelector = GetServiceSelector();
			MPSService mpsService = null;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (result == null)
			{
				bool isLeasingFailure = false;

				try
				{
					mpsService = xmlServiceSelector.getService(true);

					if (mpsService != null)
					{
						result = await checker.CheckAccessAsync(mpsService);
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("{0}: {1}", checker.MethodName, e);
					lastException = e;
					xmlServiceSelector.markFailed(mpsService);
					LogXmlServiceFailedException(checker.GetLastTransaction(), e);
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("{0}: {1}", checker.MethodName, e);
					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;

						ParsedTransaction transaction = checker.GetLastTransaction();

						LogUnspecifiedError(transaction, e);

						isLeasingFailure = transaction.IsLeasing();
					}
					else
					{
						result = checker.CatchTransactionStatusException(e);
					}
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			return result;
		}

		/// <param name="token">token to supply to the MPS to authenticate the user</param>
		/// <param name="oldPassword">old password of the user</param>
		/// <param name="newPassword">new password of the user</param>
		/// <returns>result code of attempt</returns>
		public ChangePasswordResult ChangePassword(AccessToken token, string oldPassword, string newPassword)
		{
			// Changes the password on one service only; there is no failover. The token must be
			// password based and its stored password must equal oldPassword (ordinal compare);
			// otherwise USER_OR_OLD_INVALID is returned without a request. Wire errors are
			// rethrown as SourceIOException without marking the service failed. Known status codes
			// map to result values, and anything else becomes UNKNOWN_FAILURE.
			ChangePasswordResult result;
			ServiceSelector<MPSService> ss = GetServiceSelector();
			ChangePasswordTransaction t = null;
			MPSService mpsService = null;

			try
			{
				if (!(token is PasswordBasedToken))
				{
					return ChangePasswordResult.USER_OR_OLD_INVALID;
				}

				if (((PasswordBasedToken)token).Password != oldPassword)
				{
					return ChangePasswordResult.USER_OR_OLD_INVALID;
				}

				mpsService = ss.getService(true);

				if (mpsService != null)
				{
					t = new ChangePasswordTransaction(IOConfig, token, oldPassword, newPassword, mpsService.ConnectionConfig);
					t.Transact();

					// On success, a ChangeableSecretToken is also updated to hold the new
					// password.
					result = ChangePasswordResult.SUCCESS;

					if (token is ChangeableSecretToken)
					{
						((ChangeableSecretToken)token).setSecret(newPassword);
					}
				}
				else
				{
					throw new SourceUnavailableException(MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmConfig.Name));
				}
			}
			catch (WireException e)
			{
				e.logException(t);
				WingTraceHelper.NetworkTracer.WriteError("ChangePassword: {0}", e);
				throw new SourceIOException(e);
			}
			catch (TransactionStatusException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("ChangePassword: {0}", e);

				if (e.isEqual("ChangePasswordOldInvalid"))
				{
					result = ChangePasswordResult.USER_OR_OLD_INVALID;
				}
				else if (e.isEqual("ChangePasswordNewInvalid"))
				{
					result = ChangePasswordResult.NEW_INVALID;
				}
				else if (e.isEqual("ChangePasswordConsistencyCheck"))
				{
					result = ChangePasswordResult.FAILED_CONSISTENCY_CHECK;
				}
				else
				{
					result = ChangePasswordResult.UNKNOWN_FAILURE;
					e.logException(t, null);
				}
			}
			finally
			{
				// Also runs on the early returns above, when t is still null and the update is
				// skipped.
				UpdateLeasingStatus(mpsService, t);
			}
			return result;
		}

		/// <summary>
		/// Asks one service for the user's reconnectable sessions and returns them with a
		/// QueryStatus. FULL with an empty set covers each case where no query is made: controller
		/// farms, guest tokens, farms without ICA_30, a suppressed aggregation-group query, and
		/// services lacking the extended workspace control that the query needs. PARTIAL_PERSISTENT
		/// marks replies the service cannot serve.
		/// </summary>
		public AppSet GetReconnectApps(Context ctxt, AccessToken accessToken, QueryInspectionInfo queryInfo)
		{
			if (farmConfig.FarmType == FarmType.AppController)
			{
				WingTraceHelper.NetworkTracer.WriteInformation("getReconnectApps: returning empty list for AppController");
				return new AppSet(new List<App>(), QueryStatus.FULL); // earlier we use to return null, but that is like error and we return incomplete errors
			}

			bool succeeded = false;
			bool finished = false;
			Exception lastException = null;
			ReconnectTransaction t = null;
			ServiceSelector<MPSService> xmlServiceSelector = GetServiceSelector();
			QueryStatus status = QueryStatus.FULL;

			// The null check comes after the controller-farm return, so a null token is accepted
			// for controller farms.
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			else if (accessToken is GuestToken)
			{
				return new AppSet(new List<App>(), QueryStatus.FULL);
			}
			else if (!allowSessionTransactions)
			{
				return new AppSet(new List<App>(), QueryStatus.FULL);
			}

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			do
			{
				bool isLeasingFailure = false;
				MPSService mpsService = null;
				try
				{
					mpsService = xmlServiceSelector.getService(true);

					if (mpsService != null)
					{
						// Suppress calls to reconnect if the query is specifying aggregation group and server does not belongs to
						// same aggregation group or is a backup farm

						if (SuppressReconnectQuery(queryInfo, ctxt))
						{
							WingTraceHelper.NetworkTracer.WriteInformation(
								"getReconnectApps: returning empty list for a farm that is not a member of the specified aggregation group or is a backup farm: {0}",
								queryInfo.AggregationGroup);
							return new AppSet(new List<App>(), QueryStatus.FULL);
						}

						// Workspace control applies to all types of applications. So this transaction is done for both app and desktop
						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService, accessToken);

						// Capabilities are discovered with the user's token. The flags below
						// decide whether to query at all, which device ID to send, and whether to
						// flag app protection.
						bool extendedControlSupported = capabilities.Contains(MPSServiceCapabilityType.EXTENDED_WORKSPACE_CONTROL);

						// Suppress calls to reconnect if appropriate PreserveActiveSessionBehavior is specified and
						// xml service does not support extendedworkspace comtrol. Service in this case could be
						// running a version that does not support this feature.

						if (!extendedControlSupported && queryInfo.PreserveActiveSessionBehavior == QueryInspectionInfo.PreserveActiveSessions.Required)
						{
							WingTraceHelper.NetworkTracer.WriteInformation(
								"getReconnectApps: returning empty list for a non-extended workspace control service required to preserve active sessions");
							return new AppSet(new List<App>(), QueryStatus.FULL);
						}

						// Extended Workspace Control allows us to selectively apply workspace control to
						// applications and desktops. XenApp does not support partial application. Legacy Workspace
						// control requires that we do not query for applications separately
						else if (!extendedControlSupported && queryInfo.IsAppSessionQuery && !farmConfig.LegacyWorkspaceControl && !Equals(farmConfig.FarmType, FarmType.XenApp))
						{
							// Example: an app-only session query sent to a service without
							// extended workspace control returns empty, unless the farm uses
							// legacy workspace control or is of the farm type excluded in the
							// condition.
							WingTraceHelper.NetworkTracer.WriteInformation(
								"getReconnectApps: returning empty list for a non-extended workspace control service required to query only apps");
							return new AppSet(new List<App>(), QueryStatus.FULL);
						}

						bool currentEndpointSessionsSupported = capabilities.Contains(MPSServiceCapabilityType.INCLUDE_CURRENT_ENDPOINT_SESSIONS);

						// Example: with NeedRandomId true and no
						// INCLUDE_CURRENT_ENDPOINT_SESSIONS, a fresh "SF_" ID from
						// CreateUniqueDeviceId is sent. With NeedRandomId true and the capability,
						// the real device ID is sent and true is passed as the last constructor
						// argument. With NeedRandomId false, the real ID is always sent with
						// false.
						string deviceid = ctxt.ClientDeviceInfo.NeedRandomId && !currentEndpointSessionsSupported
											? CreateUniqueDeviceId()
											: ctxt.ClientDeviceInfo.DeviceId;

						string clientName = ctxt.ClientDeviceInfo.ClientName;

						bool isAppProtectedCapable = false;
						// App protection is flagged only when the service supports it and the
						// current HTTP request carries the capability header named in the check.
						// The header name is matched in any case, and its value is not read.
						if (capabilities.Contains(MPSServiceCapabilityType.APP_PROTECTION_SUPPORTED))
						{
							HttpRequestBase request = HttpContextBaseUtilities.Current.Request;
							if (request.Headers.AllKeys.Any(item => item.Equals("X-Obrotro-AppProtection-Capable", StringComparison.InvariantCultureIgnoreCase)))
							{
								isAppProtectedCapable = true;
							}
						}

						// Always asks for "ica30" sessions of server type "all"; whether all
						// sessions are requested comes from the query.
						t = new ReconnectTransaction(IOConfig, mpsService, accessToken, deviceid, clientName, "ica30", "all", queryInfo.ShouldRequestAllSessions, ctxt.ClientDeviceInfo.NeedRandomId && currentEndpointSessionsSupported)
						{
							AccessConditions = ctxt.AccessConditions,
							AppProtectionCapable = isAppProtectedCapable
						};

						string clientAddressString, clientAddressTypeString;
						// Client address and type are sent only when TryGetClientAddressData finds
						// both.
						if (TryGetClientAddressData(ctxt.ClientDeviceInfo, out clientAddressString, out clientAddressTypeString))
						{
							t.ClientAddress = clientAddressString;
							t.ClientAddressType = clientAddressTypeString;
						}

						t.Transact();

						// Only this path sets succeeded, which is what allows ReconnectAppData to
						// be read after the loop.
						succeeded = true;
						finished = true;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("getReconnectApps: {0}", e);

					if (e.isEqual("HttpErrorPacket405") || e.isEqual("CharlotteErrorBadRequest"))
					{
						// Available servers don't support this transaction
						// return empty list instead of throwing exception.
						// This allows us to launch already connected sessions from a pcip
						finished = true;
						// Ends the loop with PARTIAL_PERSISTENT and an empty set rather than failing
						// over to another service.
						status = QueryStatus.PARTIAL_PERSISTENT;
						e.logException(t);
					}
					else
					{
						// Any other wire error marks this service failed, and the loop tries the
						// next one.
						lastException = e;
						xmlServiceSelector.markFailed(mpsService);
						LogXmlServiceFailedException(t, e);
					}
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("getReconnectApps: {0}", e);

					if (e.isEqual("WorkspaceControlNotTrusted"))
					{
						// Server who support workspace control return this error in two scenarios.
						// 1. Pcip server whose mode is not set to ssl and the credentials are not specified while connecting to the server.
						// 2. Credentials given are not specifed in the credential tokens list of Nfuse.conf(or uaf.conf) file

						// In both the above cases if reconnectAll option is not specified in .conf(or uaf.conf) file we does not throw any error.
						// Instead return empty list. This allows applications being constantly monitored and any events are relayed to to the user later.

						finished = true;
						status = QueryStatus.PARTIAL_PERSISTENT;
						e.logException(t);
					}
					else if (e.isEqual("NotLicensed"))
					{
						// We do not check Workspace Control license when polling for sessions.
						// Which causes us to receive this message if the PCIP Server is not licensed for Workspace Control
						// Suppress session query in this case and give the applications as normal.
						finished = true;
						status = QueryStatus.PARTIAL_PERSISTENT;

						if (t != null)
						{
							WingPrivateLogger.LogWorkspaceControlNotLicensed(e.RequestClass, t.RequestUrl);
						}
					}
					else if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;

						LogUnspecifiedError(t, e);

						// An unspecified error keeps the loop going on the next service without
						// marking this one failed.
						isLeasingFailure = t.IsLeasing();
					}
					else if (e.isEqual("CharlotteErrorCredentialsMustChange"))
					{
						// A must-change-password reply expires the password on a
						// PasswordBasedToken and is then rethrown to the caller.
						SetPasswordExpired(accessToken);
						throw;
					}
					else
					{
						e.logException(t);
						throw;
					}
				}
				finally
				{
					// Reports leasing state for this pass's service whenever a transaction exists.
					UpdateLeasingStatus(mpsService, t);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			} while (!finished);

			// PARTIAL_TEMPORARY is set only after a successful transaction that reported a partial
			// workspace control failure; it overrides FULL.
			if (succeeded && t.WorkspaceControlPartialFailure)
			{
				status = QueryStatus.PARTIAL_TEMPORARY;
			}

			// When the query failed or was unsupported, the caller still gets an AppSet: empty,
			// with the status chosen above.
			List<App> apps = succeeded ? t.ReconnectAppData : new List<App>();
			return new AppSet(apps, status);
		}

		/// <summary>
		/// Async twin of GetReconnectApps. The same early returns, capability rules and status
		/// outcomes apply; only the reconnect transaction itself is awaited.
		/// </summary>
		public async Task<AppSet> GetReconnectAppsAsync(Context ctxt, AccessToken accessToken, QueryInspectionInfo queryInfo)
		{
			if (farmConfig.FarmType == FarmType.AppController)
			{
				WingTraceHelper.NetworkTracer.WriteInformation("getReconnectApps: returning empty list for AppController");
				return new AppSet(new List<App>(), QueryStatus.FULL); // earlier we use to return null, but that is like error and we return incomplete errors
			}

			bool succeeded = false;
			bool finished = false;
			Exception lastException = null;
			ReconnectTransaction reconnectTransaction = null;
			ServiceSelector<MPSService> xmlServiceSelector = GetServiceSelector();
			QueryStatus status = QueryStatus.FULL;

			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			else if (accessToken is GuestToken)
			{
				return new AppSet(new List<App>(), QueryStatus.FULL);
			}
			else if (!allowSessionTransactions)
			{
				return new AppSet(new List<App>(), QueryStatus.FULL);
			}

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			do
			{
				bool isLeasingFailure = false;
				MPSService mpsService = null;
				try
				{
					mpsService = xmlServiceSelector.getService(true);

					if (mpsService != null)
					{
						// Suppress calls to reconnect if the query is specifying aggregation group and server does not belongs to
						// same aggregation group or is a backup farm
						if (SuppressReconnectQuery(queryInfo, ctxt))
						{
							WingTraceHelper.NetworkTracer.WriteInformation(
								"getReconnectApps: returning empty list for a farm that is not a member of the specified aggreation group or is a backup farm: {0}",
								queryInfo.AggregationGroup);
							return new AppSet(new List<App>(), QueryStatus.FULL);
						}

						// Workspace control applies to all types of applications. So this transaction is done for both app and desktop
						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService, accessToken);

						bool extendedControlSupported = capabilities.Contains(MPSServiceCapabilityType.EXTENDED_WORKSPACE_CONTROL);

						// Suppress calls to reconnect if appropriate PreserveActiveSessionBehavior is specified and
						// xml service does not support extendedworkspace comtrol. Service in this case could be
						// running a version that does not support this feature.
						if (!extendedControlSupported && queryInfo.PreserveActiveSessionBehavior == QueryInspectionInfo.PreserveActiveSessions.Required)
						{
							WingTraceHelper.NetworkTracer.WriteInformation(
								"getReconnectApps: returning empty list for a non-extended workspace control service required to preserve active sessions");
							return new AppSet(new List<App>(), QueryStatus.FULL);
						}

						// Extended Workspace Control allows us to selectively apply workspace control to
						// applications and desktops. XenApp does not support partial application.
						// Legacy Workspace control requires that we do not query for applications separately
						else if (!extendedControlSupported && queryInfo.IsAppSessionQuery &&
								!farmConfig.LegacyWorkspaceControl &&
								!Equals(farmConfig.FarmType, FarmType.XenApp))
						{
							WingTraceHelper.NetworkTracer.WriteInformation(
								"getReconnectApps: returning empty list for a non-extended workspace control service required to query only apps");
							return new AppSet(new List<App>(), QueryStatus.FULL);
						}

						bool currentEndpointSessionsSupported = capabilities.Contains(MPSServiceCapabilityType.INCLUDE_CURRENT_ENDPOINT_SESSIONS);

						string deviceid = ctxt.ClientDeviceInfo.NeedRandomId && !currentEndpointSessionsSupported
											? CreateUniqueDeviceId()
											: ctxt.ClientDeviceInfo.DeviceId;

						string clientName = ctxt.ClientDeviceInfo.ClientName;

						bool isAppProtectedCapable = false;
						if (capabilities.Contains(MPSServiceCapabilityType.APP_PROTECTION_SUPPORTED))
						{
							HttpRequestBase request = HttpContextBaseUtilities.Current.Request;
							if (request.Headers.AllKeys.Any(item => item.Equals("X-Obrotro-AppProtection-Capable", StringComparison.InvariantCultureIgnoreCase)))
							{
								isAppProtectedCapable = true;
							}
						}

						reconnectTransaction = new ReconnectTransaction(IOConfig, mpsService, accessToken, deviceid, clientName, "ica30", "all", queryInfo.ShouldRequestAllSessions, ctxt.ClientDeviceInfo.NeedRandomId && currentEndpointSessionsSupported)
						{
							AccessConditions = ctxt.AccessConditions,
							AppProtectionCapable = isAppProtectedCapable
						};

						string clientAddressString, clientAddressTypeString;
						if (TryGetClientAddressData(ctxt.ClientDeviceInfo, out clientAddressString, out clientAddressTypeString))
						{
							reconnectTransaction.ClientAddress = clientAddressString;
							reconnectTransaction.ClientAddressType = clientAddressTypeString;
						}

						await reconnectTransaction.TransactAsync();

						succeeded = true;
						finished = true;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("getReconnectApps: {0}", e);

					// Ends with PARTIAL_PERSISTENT and an empty set, as in the synchronous version.
					if (e.isEqual("HttpErrorPacket405") || e.isEqual("CharlotteErrorBadRequest"))
					{
						// Available servers don't support this transaction
						// return empty list instead of throwing exception.
						// This allows us to launch already connected sessions from a pcip
						finished = true;
						status = QueryStatus.PARTIAL_PERSISTENT;
						e.logException(reconnectTransaction);
					}
					else
					{
						lastException = e;
						xmlServiceSelector.markFailed(mpsService);
						LogXmlServiceFailedException(reconnectTransaction, e);
					}
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("getReconnectApps: {0}", e);

					if (e.isEqual("WorkspaceControlNotTrusted"))
					{
						// Server who support workspace control return this error in two scenarios.
						// 1. Pcip server whose mode is not set to ssl and the credentials are not specified while connecting to the server.
						// 2. Credentials given are not specifed in the credential tokens list of Nfuse.conf(or uaf.conf) file

						// In both the above cases if reconnectAll option is not specified in .conf(or uaf.conf) file we does not throw any error.
						// Instead return empty list. This allows applications being constantly monitored and any events are relayed to to the user later.

						finished = true;
						status = QueryStatus.PARTIAL_PERSISTENT;
						e.logException(reconnectTransaction);
					}
					else if (e.isEqual("NotLicensed"))
					{
						// We do not check Workspace Control license when polling for sessions.
						// Which causes us to receive this message if the PCIP Server is not licensed for Workspace Control
						// Suppress session query in this case and give the applications as normal.
						finished = true;
						status = QueryStatus.PARTIAL_PERSISTENT;

						if (reconnectTransaction != null)
						{
							WingPrivateLogger.LogWorkspaceControlNotLicensed(e.RequestClass, reconnectTransaction.RequestUrl);
						}
					}
					else if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;

						LogUnspecifiedError(reconnectTransaction, e);

						isLeasingFailure = reconnectTransaction.IsLeasing();
					}
					else if (e.isEqual("CharlotteErrorCredentialsMustChange"))
					{
						SetPasswordExpired(accessToken);
						throw;
					}
					else
					{
						e.logException(reconnectTransaction);
						throw;
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, reconnectTransaction);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			} while (!finished);

			if (succeeded && reconnectTransaction.WorkspaceControlPartialFailure)
			{
				status = QueryStatus.PARTIAL_TEMPORARY;
			}

			List<App> apps = succeeded ? reconnectTransaction.ReconnectAppData : new List<App>();
			return new AppSet(apps, status);
		}

		/// <summary>
		/// Builds a random device ID. It takes the string from GetRandomString(15) and replaces '+'
		/// with '-' and '/' with '_', so neither character appears. It then keeps the first 17
		/// characters and adds the "SF_" prefix, giving 20 characters in all. Substring throws
		/// ArgumentOutOfRangeException if the random string is shorter than 17.
		/// </summary>
		public static string CreateUniqueDeviceId()
		{
			var deviceId = RandomNumberGenerator.GetRandomString(15);

			StringBuilder sb = new StringBuilder(deviceId);
			for (int i = 0; i < sb.Length; i++)
			{
				switch (sb[i])
				{
					case '+':
						sb[i] = '-';
						break;
					case '/':
						sb[i] = '_';
						break;
				}
			}

			return DEVICEID_PREFIX + sb.ToString().Substring(0, 17);
		}

		/// <summary>
		/// True only when both the query and this farm's context have a non-empty aggregation
		/// group, and either the groups differ (ignoring case) or the context marks this farm as a
		/// backup. Example: query "G1" with farm "g1", not a backup, gives false; farm "G2" gives
		/// true; an empty query group always gives false.
		/// </summary>
		private bool SuppressReconnectQuery(QueryInspectionInfo queryInfo, Context context)
		{
			string farmAggregationGroup = context.GetAggregationGroup(farmConfig.Name);

			return !string.IsNullOrEmpty(queryInfo.AggregationGroup) &&
				!string.IsNullOrEmpty(farmAggregationGroup) &&
				(!queryInfo.AggregationGroup.Equals(farmAggregationGroup, StringComparison.OrdinalIgnoreCase) || context.IsBackupFarm(farmConfig.Name));
		}

		/// <summary>
		/// Resolves the launch address for one app. Optional VDA logon data is fetched once, then
		/// services are tried in selector order, skipping any that fail the zone match, until one
		/// returns an address. The result bundles the server, relay, CGP and UDP addresses, ticket
		/// data, zone, answering service and app-protection flags. Wire errors mark the service
		/// failed and unspecified errors move on. RetryRequired, Disallowed, NotLicensed,
		/// must-change-password and other status errors end the call with an exception.
		/// </summary>
		public AddressInfoSSKAndMPSService GetAddress(Context ctxt, string appName, string deviceId, string clientName,
														bool alternate, MPSAddressingType requestedAddressType, string friendlyName, string hostId,
														string hostIdType, string sessionId, NameValuePair[] cookies,
														ClientType clientType, string retryKey, LaunchOverride launchOverride,
														bool? isPrelaunch, bool? disableAutoLogoff, Guid? tenantId,
														string anonymousUserId, List<string> zoneIds)
		{
			VdaLogonData vdaLogonData;
			try
			{
				// Fetched before the loop, so the same data is offered to each service tried.
				vdaLogonData = GetVdaLogonData(ctxt);
			}
			catch (FasEvidenceException fasEx)
			{
				// An evidence failure is reported as a must-change-password status after the
				// launch token's password is expired, when the token is password based. It is
				// thrown before the loop, so no service is tried.
				Tracer.WriteError("GetAddress: A FAS Evidence exception was thrown:{0}", fasEx);
				SetPasswordExpired(launchOverride.AccessToken);
				throw new TransactionStatusException("CharlotteErrorCredentialsMustChange");
			}

			string ticket = null;
			string sslRelayAddress = null;
			string cgpAddress = null;
			XMLAddressType cgpAddressType = null;
			XMLAddressType sslRelayAddressType = null;
			string sessionSharingKey = null;

			ServiceSelector<MPSService> ss = GetServiceSelector();

			string serverAddress = null;
			XMLAddressType serverAddressType = null;
			bool addressFound = false;
			Exception lastException = null;
			MPSService mpsService = null;
			MPSAuthTicket tgt = null;
			string launchReference = null;
			AddressTransaction t = null;
			string webSocketPort = null;
			string zoneUid = null;
			string zoneName = null;
			bool rendezvousConnect = false;
			string vdaAuthInfo = null;
			XMLUdpAddressPreference udpAddressPreference = null;
			string udpCgpServerAddress = null;
			XMLAddressType udpCgpServerAddressType = null;
			string udpDtlsServerAddress = null;
			XMLAddressType udpDtlsServerAddressType = null;
			string udpIcaServerAddress = null;
			XMLAddressType udpIcaServerAddressType = null;
			string udpHtmlServerAddress = null;
			XMLAddressType udpHtmlServerAddressType = null;
			bool isKeyLoggingRequired = false;
			bool isScreenCaptureRequired = false;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			// Logs missing preferred zones once before trying services; it does not affect which
			// service is chosen.
			WriteMissingCcWarningIfNecessary(zoneIds);

			// allLeasingFailures starts true and is updated only at the end of the loop body. A
			// pass that is skipped by the zone check leaves through continue, so it does not
			// update this flag or servicesTriedCount; its finally block still runs.
			while (!addressFound)
			{
				bool isLeasingFailure = false;
				try
				{
					mpsService = ss.getService(true);

					if (mpsService != null)
					{
						// check for zones match
						if (!MatchZones(servicePool, mpsService, zoneIds))
						{
							// A service outside the app's zones is skipped without being marked
							// failed; the selector moves on to the next service on the following
							// pass.
							continue;
						}

						EncryptedVdaLogonData encryptedVdaLogonData = null;
						// Logon data is encrypted only for services that advertise
						// ACCEPT_REMOTE_CREDENTIALS. Other services get the launch without it, and
						// a null encryption result also sends none.
						if (vdaLogonData != null)
						{
							if (DiscoverCapabilities(mpsService).Contains(MPSServiceCapabilityType.ACCEPT_REMOTE_CREDENTIALS))
							{
								encryptedVdaLogonData = EncryptVdaLogonData(vdaLogonData);
							}
							else
							{
								LogVdaLogonDataNotAccepted(mpsService.ConnectionConfig.GetFriendlyLocationString());
							}
						}

						// Capabilities are discovered again without the user's token for the
						// prelaunch and app-protection checks.
						var capabilities = DiscoverCapabilities(mpsService);
						// Example: isPrelaunch set to false is still non-null, so on a service
						// without PRELAUNCH_ANONYMOUS the launch fails with ResourceUseException.
						// With all four values null, the launch proceeds.
						if (!capabilities.Contains(MPSServiceCapabilityType.PRELAUNCH_ANONYMOUS))
						{
							// When the feature is not supported by MPS, reply with error if the feature is requested by client.
							if (isPrelaunch != null
								|| disableAutoLogoff != null
								|| tenantId != null
								|| anonymousUserId != null
							)
							{
								Tracer.WriteError("GetAddress: Anonymous prelaunch is not supported by HostID:{0}, AppName:{1}", hostId, appName);
								throw new ResourceUseException("Resource does not support anonymous prelaunch", appName);
							}
						}

						var isAppProtectedCapable = false;
						if (capabilities.Contains(MPSServiceCapabilityType.APP_PROTECTION_SUPPORTED))
						{
							HttpRequestBase request = HttpContextBaseUtilities.Current.Request;
							if (request.Headers.AllKeys.Any(item => item.Equals("X-Obrotro-AppProtection-Capable", StringComparison.InvariantCultureIgnoreCase)))
							{
								isAppProtectedCapable = true;
							}
						}

						// The address type is sent as requestedAddressType.ToString(). The zone
						// preferences sent come from the current HTTP context, not from zoneIds.
						t = new AddressTransaction(IOConfig, mpsService, requestedAddressType.ToString())
							{
								UseAlternateAddress = alternate,
								DeviceId = deviceId,
								ClientName = clientName,
								NameToResolve = appName,
								IsNoLoadBias = globalConfig.IsNoLoadBias,
								ResourceFriendlyName = friendlyName,
								HostId = hostId,
								HostIdType = hostIdType,
								SessionId = sessionId,
								ClientCookies = cookies,
								ClientType = clientType,
								RetryKey = retryKey,
								LaunchOverride = launchOverride,
								AccessConditions = ctxt.AccessConditions,
								EncryptedVdaLogonData = encryptedVdaLogonData,
								IsPrelaunch = isPrelaunch,
								DisableAutoLogoff = disableAutoLogoff,
								TenantId = tenantId,
								AnonymousUserId = anonymousUserId,
								ClientZoneNames = ZonesPreferenceUtils.GetZonePreferencesFromCurrentHttpContext(),
								AppProtectionCapable = isAppProtectedCapable
							};

						string clientAddressString, clientAddressTypeString;
						if (TryGetClientAddressData(ctxt.ClientDeviceInfo, out clientAddressString, out clientAddressTypeString))
						{
							t.ClientAddress = clientAddressString;
							t.ClientAddressType = clientAddressTypeString;
						}

						t.Transact();

						// Copies the reply into locals; the AddressInfo built after the loop uses
						// these together with the last mpsService.
						ticket = t.TicketTag;
						sslRelayAddress = t.SslRelayAddress;
						sslRelayAddressType = t.SslRelayAddressType;
						serverAddress = t.ServerAddress;
						serverAddressType = t.ServerAddressType;
						cgpAddress = t.CgpAddress;
						cgpAddressType = t.CgpAddressType;
						sessionSharingKey = t.SessionSharingKey;
						webSocketPort = t.WebSocketPort;
						launchReference = t.LaunchReference;
						tgt = t.Ticket;
						zoneUid = t.ZoneUid;
						zoneName = t.ZoneName;
						rendezvousConnect = t.RendezvousEnabled;
						vdaAuthInfo = t.VdaAuthInfo;
						udpAddressPreference = t.UdpAddressPreference;
						udpCgpServerAddress = t.UdpCgpServerAddress;
						udpCgpServerAddressType = t.UdpCgpServerAddressType;
						udpDtlsServerAddress = t.UdpDtlsServerAddress;
						udpDtlsServerAddressType = t.UdpDtlsServerAddressType;
						udpIcaServerAddress = t.UdpIcaServerAddress;
						udpIcaServerAddressType = t.UdpIcaServerAddressType;
						udpHtmlServerAddress = t.UdpHtmlServerAddress;
						udpHtmlServerAddressType = t.UdpHtmlServerAddressType;
						isKeyLoggingRequired = t.AppProtectionKeyLoggingRequired;
						isScreenCaptureRequired = t.AppProtectionScreenCaptureRequired;
						addressFound = true;
					}
					else
					{
						string farmName = farmConfig.Name;

						// Also true when no pass reached the end of the loop body, for example
						// when every service was skipped by the zone check, because the flag
						// starts true.
						if (allLeasingFailures)
						{
							// In this case the launch request might work if retried, so do so...
							Tracer.WriteVerbose("GetAddress: Failed to get anything but unspecified leasing mode error responses from {0}", farmName);
							throw new LeasingException(farmName);
						}

						WingPrivateLogger.LogAllXmlServicesFailed(farmName, servicesTriedCount);
						throw new SourceUnavailableException(MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmName), lastException);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("getAddress: {0}", e);
					lastException = e;
					ss.markFailed(mpsService);
					LogXmlServiceFailedException(t, e);
				}
				catch (TransactionStatusException e)
				{
					// RetryRequired is traced by name only, without the exception text.
					WingTraceHelper.NetworkTracer.WriteError(e.isEqual("RetryRequired")
																	? "getAddress: RetryRequired"
																	: String.Format("getAddress: {0}", e));

					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						// A leasing-mode unspecified reply sets isLeasingFailure and is logged as
						// a leasing refusal. Any other unspecified reply is kept as lastException
						// for the final error. Either way, the loop tries the next service without
						// marking this one failed.
						if (t.IsLeasing())
						{
							// Special case for leasing mode - just try another service
							isLeasingFailure = true;

							WingPrivateLogger.LogLeasingModePreventingLaunch(t.ObrotroServer);
						}
						else
						{
							lastException = e;
							LogXmlServiceTriedException(t, e);
						}
					}
					else
					{
						if (e.isEqual("CharlotteErrorCredentialsMustChange"))
						{
							SetPasswordExpired(launchOverride.AccessToken);
							throw;
						}
						else if(e.isEqual("Disallowed"))
						{
							// Disallowed is rethrown unchanged, without the extra logging done by
							// the default branch.
							throw;
						}
						else if (e.isEqual("RetryRequired"))
						{
							// Replaces the status exception with a RetryRequiredException. It
							// copies RetryDelayHint, which stays unset when absent, along with
							// RetryReason and RetryKey from the status properties.
							RetryRequiredException retryRequiredException = new RetryRequiredException(e);
							
							int? retryDelayHint = (int?)e.getProperty("RetryDelayHint");

							if (retryDelayHint != null)
							{
								retryRequiredException.RetryDelayHint = (int)retryDelayHint;
							}


							retryRequiredException.RetryReason = (string)e.getProperty("RetryReason");
							retryRequiredException.RetryKey = (string)e.getProperty("RetryKey");
							throw retryRequiredException;
						}
						else if (e.isEqual("NotLicensed"))
						{
							// Uses an empty URL when the failure came before a transaction was
							// built.
							var requestUrl = (t != null) ? t.RequestUrl : string.Empty;
							WingPrivateLogger.LogLaunchingNotLicensed(friendlyName, requestUrl, e.RequestClass);
							throw;
						}
						else
						{
							e.logException(t);
							throw;
						}
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, t);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			// mpsService is the service that produced the address, because the loop only ends
			// after a successful transaction.
			AddressInfo addInfo = new AddressInfo(serverAddress, serverAddressType, sslRelayAddress, sslRelayAddressType,
													ticket, cgpAddress, cgpAddressType, mpsService.ConnectionConfig,
													webSocketPort, udpAddressPreference, udpCgpServerAddress,
													udpCgpServerAddressType, udpDtlsServerAddress,
													udpDtlsServerAddressType, udpIcaServerAddress,
													udpIcaServerAddressType, udpHtmlServerAddress,
													udpHtmlServerAddressType,
													rendezvousConnect) { ZoneUid = zoneUid, ZoneName = zoneName, VdaAuthInfo = vdaAuthInfo };

			// Returns the answering service and the session sharing key alongside the address.
			return new AddressInfoSSKAndMPSService(addInfo, mpsService, sessionSharingKey) { LaunchReference = launchReference, Ticket = tgt, AppProtectionKeyLogging = t.AppProtectionKeyLoggingRequired, AppProtectionScreenCapture = t.AppProtectionScreenCaptureRequired };
		}

		/// <summary>
		/// Returns logon data from the provider registered under VdaLogonDataProviderName. It
		/// returns null when the context is null, no name is configured, no provider is registered
		/// under that name, or the provider returns nothing. Exceptions thrown by the provider,
		/// such as FasEvidenceException, pass to the caller.
		/// </summary>
		private VdaLogonData GetVdaLogonData(Context context)
		{
			var vdaLogonDataProvider = (context != null && globalConfig != null && !string.IsNullOrWhiteSpace(globalConfig.VdaLogonDataProviderName)) ? ServiceLocation.GetInstanceOrDefault<IVdaLogonDataProvider>(globalConfig.VdaLogonDataProviderName) : null;

			if (vdaLogonDataProvider == null)
			{
				WingTraceHelper.LaunchTracer.WriteInformation("GetVdaLogonData - No Vda logon data provider was found");
				return null;
			}

			WingTraceHelper.LaunchTracer.WriteInformation("GetVdaLogonData - Using Vda logon data provider: {0}", globalConfig.VdaLogonDataProviderName);

			var vdaLogonData = vdaLogonDataProvider.GetVdaLogonData(context.ClaimsPrincipal, HttpContextBaseUtilities.Current);

			if (vdaLogonData != null)
			{
				return vdaLogonData;
			}

			WingTraceHelper.LaunchTracer.WriteVerbose("GetVdaLogonData - Vda logon data provider, provided no data.");
			return null;
		}

		/// <summary>
		/// Encrypts the provider's data with a newly created ticket. It returns the data
		/// Base64-encoded together with the ticket, a Base64 hash of the ticket, the account info
		/// and the data type. It returns null, and the launch proceeds without logon data, when
		/// vdaLogonData or its AccountInfo is null or CredentialSecurity throws.
		/// </summary>
		private static EncryptedVdaLogonData EncryptVdaLogonData(VdaLogonData vdaLogonData)
		{
			if (vdaLogonData == null)
			{
				WingTraceHelper.LaunchTracer.WriteVerbose("EncryptVdaLogonData - No data was provided to encrypt.");
				return null;
			}

			if (vdaLogonData.AccountInfo == null)
			{
				WingTraceHelper.LaunchTracer.WriteVerbose("EncryptVdaLogonData - No user information data was provided.");
				return null;
			}

			try
			{
				var ticket = CredentialSecurity.CreateTicket();
				var encryptedVdaLogonData = new EncryptedVdaLogonData
				{
					AccountInfo = vdaLogonData.AccountInfo,
					EncryptedData = CredentialSecurity.Encrypt(ticket, vdaLogonData.Data).ToBase64(),
					EncryptedDataEncoding = Base64EncodingLabel,
					LogonDataType = vdaLogonData.DataType,
					Ticket = ticket,
					TicketHash = CredentialSecurity.HashTicket(ticket).ToBase64()
				};

				WingTraceHelper.LaunchTracer.WriteVerbose("EncryptVdaLogonData - Encrypted Vda logon Data was provided");
				return encryptedVdaLogonData;
			}
			catch (CredentialSecurityException cse)
			{
				WingTraceHelper.LaunchTracer.WriteError("EncryptVdaLogonData - Error creating encrypted Vda logon data: {0}", cse);
				return null;
			}
		}

		/// <summary>
		/// Requests a launch reference from the given service without failover, and returns null
		/// when the service lacks LAUNCH_REFERENCE. A null service is reported as the farm being
		/// unavailable. Wire errors mark the service failed through a freshly obtained selector and
		/// surface as SourceIOException. Status errors are rethrown, after expiring a
		/// password-based token for must-change-password replies.
		/// </summary>
		public string GetLaunchRef(Context ctxt, String launchType, String ticketTag, TimeSpan timeToLive,
									String deviceId, AccessToken accessToken, MPSService mpsService, string sessionSharingKey)
		{
			string launchReference = null;
			LaunchReferenceTransaction t = null;
			try
			{
				if (mpsService != null)
				{
					// The returned list is not used; the check below reads mpsService.Capabilities
					// after this call.
					DiscoverCapabilities(mpsService);

					if (mpsService.Capabilities.Contains(MPSServiceCapabilityType.LAUNCH_REFERENCE))
					{
						// TimeToLive is the whole number of seconds, truncated: 90.7 seconds is
						// sent as 90.
						t = new LaunchReferenceTransaction(IOConfig, mpsService)
							{
								AccessConditions = ctxt.AccessConditions,
								LaunchType = launchType,
								TicketTag = ticketTag,
								TimeToLive = (Int32)timeToLive.TotalSeconds,
								DeviceIdentifier = deviceId,
								AccessToken = accessToken,
								SessionSharingKey = sessionSharingKey
							};

						t.Transact();

						launchReference = t.LaunchReference;
					}
				}
				else
				{
					throw new SourceUnavailableException(MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmConfig.Name));
				}
			}
			catch (WireException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("getLaunchRef: {0}", e);
				GetServiceSelector().markFailed(mpsService);
				LogXmlServiceFailedException(t, e);
				throw new SourceIOException(e);
			}
			catch (TransactionStatusException e)
			{
				WingTraceHelper.LaunchTracer.WriteError("getLaunchRef: {0}", e);

				if (e.isEqual("CharlotteErrorCredentialsMustChange"))
				{
					SetPasswordExpired(accessToken);
				}
				else
				{
					e.logException(t);
				}

				throw;
			}
			finally
			{
				UpdateLeasingStatus(mpsService, t);
			}
			return launchReference;
		}

		/// <summary>
		/// Requests an authentication ticket from the given service without failover. A null token
		/// throws ArgumentNullException, and a null service reports the farm unavailable with a
		/// tried count of 1. Error handling matches GetLaunchRef, except that unspecified errors
		/// are logged through LogUnspecifiedError.
		/// </summary>
		public MPSAuthTicket GetTicket(Context ctxt, AccessToken accessToken, string ticketType, string ticketTag,
										TimeSpan timeToLive, string launchReference, MPSService mpsService)
		{
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}

			MPSAuthTicket ticket;
			TicketTransaction t = null;
			try
			{
				if (mpsService != null)
				{
					t = new TicketTransaction(IOConfig, mpsService)
						{
							AccessConditions = ctxt.AccessConditions,
							AccessToken = accessToken,
							TicketTag = ticketTag,
							TicketType = ticketType,
							TimeToLive = (Int32)timeToLive.TotalSeconds,
							LaunchReference = launchReference
						};
					t.Transact();

					ticket = t.Ticket;
				}
				else
				{
					string farmName = farmConfig.Name;

					WingPrivateLogger.LogAllXmlServicesFailed(farmName, 1);
					throw new SourceUnavailableException(MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmName));
				}
			}
			catch (WireException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("getTicket: {0}", e);
				GetServiceSelector().markFailed(mpsService);
				LogXmlServiceFailedException(t, e);
				throw new SourceIOException(e);
			}
			catch (TransactionStatusException e)
			{
				WingTraceHelper.LaunchTracer.WriteError("getTicket: {0}", e);

				if (e.isEqual("CharlotteErrorCredentialsMustChange"))
				{
					SetPasswordExpired(accessToken);
				}
				else if (e.isEqual("CharlotteErrorUnspecified"))
				{
					LogUnspecifiedError(t, e);
				}
				else
				{
					e.logException(t);
				}

				throw;
			}
			finally
			{
				UpdateLeasingStatus(mpsService, t);
			}
			return ticket;
		}

		/// <summary>
		/// Disconnects the user's sessions, sending tickets from the session cache plus the given
		/// ones for invalidation. It returns true without contacting a service for controller farms
		/// and farms without ICA_30, and true after a successful transaction. It returns false when
		/// the loop ends on an unsupported request, an untrusted or unlicensed workspace-control
		/// reply, or a must-change-password reply. Unspecified errors and other wire errors move
		/// on; other status errors are rethrown.
		/// </summary>
		public bool DisconnectSessions(Context ctxt, AccessToken accessToken, IList<Ticket> tickets)
		{
			if (farmConfig.FarmType == FarmType.AppController)
			{
				WingTraceHelper.NetworkTracer.WriteInformation("disconnectSessions: ignoring for AppController");
				return true;
			}

			bool success = false;
			bool finished = false;
			Exception lastException = null;
			ServiceSelector<MPSService> xmlServiceSelector = GetServiceSelector();
			MPSService mpsService = null;

			// As in GetReconnectApps, the null-token check follows the controller-farm return.
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			else if (!allowSessionTransactions)
			{
				return true;
			}

			DisconnectTransaction tx = null;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			do
			{
				bool isLeasingFailure = false;
				try
				{
					mpsService = xmlServiceSelector.getService(true);

					if (mpsService != null)
					{
						var deviceId = ctxt.ClientDeviceInfo.DeviceId;
						var clientName = ctxt.ClientDeviceInfo.ClientName;

						tx = new DisconnectTransaction(IOConfig, mpsService, accessToken, deviceId, clientName, "ica30", "all")
								{
									AccessConditions = ctxt.AccessConditions
								};

						// The ticket list is rebuilt on each pass, re-reading the session cache
						// each time.
						var data = GetTicketsList(ctxt, accessToken, tickets);

						tx.TicketsAndTagsToInvalidate = data;
						tx.Transact();

						success = true;
						finished = true;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("disconnectSessions: {0}", e);
					if (e.isEqual("HttpErrorPacket405") || e.isEqual("CharlotteErrorBadRequest"))
					{
						// Available servers do not support this transaction
						// fail silently.
						finished = true;
						e.logException(tx);
					}
					else
					{
						lastException = e;
						xmlServiceSelector.markFailed(mpsService);
						LogXmlServiceFailedException(tx, e);
					}
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("disconnectSessions: {0}", e);

					if (e.isEqual("WorkspaceControlNotTrusted"))
					{
						// Server who support workspace control return this error in two scenarios.
						// 1. Pcip server whose mode is not set to ssl and the credentials are not specified while connecting to the server.
						// 2. Credentials given are not specifed in the credential tokens list of Nfuse.conf(or uaf.conf) file

						// In both the above cases if reconnectAll option is not specified in .conf(or uaf.conf) file we does not throw any error.
						// Instead return empty list. This allows applications being constantly monitored and any events are relayed to to the user later.

						finished = true;
						e.logException(tx);
					}
					else if (e.isEqual("NotLicensed"))
					{
						// We do not check Workspace Control license when polling for sessions.
						// Which causes us to receive this message if the PCIP Server is not licensed for Workspace Control
						// Suppress session query in this case and give the applications as normal.
						finished = true;

						if (tx != null)
						{
							WingPrivateLogger.LogWorkspaceControlNotLicensed(e.RequestClass, tx.RequestUrl);
						}
					}
					else if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;

						LogUnspecifiedError(tx, e);

						isLeasingFailure = tx.IsLeasing();
					}
					else if (e.isEqual("CharlotteErrorCredentialsMustChange"))
					{
						// Unlike GetReconnectApps, this expires the password and ends the loop
						// without throwing, so the caller receives false.
						SetPasswordExpired(accessToken);
						finished = true;
					}
					else
					{
						e.logException(tx);
						throw;
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, tx);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			} while (!finished);

			return success;
		}

		/// <summary>
		/// Async twin of DisconnectSessions with the same outcomes; only the disconnect transaction
		/// is awaited.
		/// </summary>
		public async Task<bool> DisconnectSessionsAsync(Context ctxt, AccessToken accessToken, IList<Ticket> tickets)
		{
			if (farmConfig.FarmType == FarmType.AppController)
			{
				WingTraceHelper.NetworkTracer.WriteInformation("disconnectSessions: ignoring for AppController");
				return true;
			}

			bool success = false;
			bool finished = false;
			Exception lastException = null;
			ServiceSelector<MPSService> xmlServiceSelector = GetServiceSelector();
			MPSService mpsService = null;

			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			else if (!allowSessionTransactions)
			{
				return true;
			}

			DisconnectTransaction disconnectTransaction = null;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			do
			{
				bool isLeasingFailure = false;
				try
				{
					mpsService = xmlServiceSelector.getService(true);

					if (mpsService != null)
					{
						var deviceId = ctxt.ClientDeviceInfo.DeviceId;
						var clientName = ctxt.ClientDeviceInfo.ClientName;

						disconnectTransaction = new DisconnectTransaction(IOConfig, mpsService, accessToken, deviceId, clientName, "ica30", "all")
													{
														AccessConditions = ctxt.AccessConditions
													};

						var data = GetTicketsList(ctxt, accessToken, tickets);

						disconnectTransaction.TicketsAndTagsToInvalidate = data;
						await disconnectTransaction.TransactAsync();

						success = true;
						finished = true;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("disconnectSessions: {0}", e);
					if (e.isEqual("HttpErrorPacket405") || e.isEqual("CharlotteErrorBadRequest"))
					{
						// Available servers do not support this transaction
						// fail silently.
						finished = true;
						e.logException(disconnectTransaction);
					}
					else
					{
						lastException = e;
						xmlServiceSelector.markFailed(mpsService);
						LogXmlServiceFailedException(disconnectTransaction, e);
					}
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("disconnectSessions: {0}", e);

					if (e.isEqual("WorkspaceControlNotTrusted"))
					{
						// Server who support workspace control return this error in two scenarios.
						// 1. Pcip server whose mode is not set to ssl and the credentials are not specified while connecting to the server.
						// 2. Credentials given are not specifed in the credential tokens list of Nfuse.conf(or uaf.conf) file

						// In both the above cases if reconnectAll option is not specified in .conf(or uaf.conf) file we does not throw any error.
						// Instead return empty list. This allows applications being constantly monitored and any events are relayed to to the user later.

						finished = true;
						e.logException(disconnectTransaction);
					}
					else if (e.isEqual("NotLicensed"))
					{
						// We do not check Workspace Control license when polling for sessions.
						// Which causes us to receive this message if the PCIP Server is not licensed for Workspace Control
						// Suppress session query in this case and give the applications as normal.
						finished = true;

						if (disconnectTransaction != null)
						{
							WingPrivateLogger.LogWorkspaceControlNotLicensed(e.RequestClass, disconnectTransaction.RequestUrl);
						}
					}
					else if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;

						LogUnspecifiedError(disconnectTransaction, e);

						isLeasingFailure = disconnectTransaction.IsLeasing();
					}
					else if (e.isEqual("CharlotteErrorCredentialsMustChange"))
					{
						SetPasswordExpired(accessToken);
						finished = true;
					}
					else
					{
						e.logException(disconnectTransaction);
						throw;
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, disconnectTransaction);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			} while (!finished);

			return success;
		}

		/// <summary>
		/// Only used for launching remote resources to hook them up with the existing logic for session
		/// preservation (workspace control).
		/// </summary>
		/// <param name="ctxt">current im request context</param>
		/// <param name="accessToken">the {@link AccessToken} identifying the user</param>
		/// <param name="tickets">the tickets of the sessions</param>
		/// <returns>true iff all (apps and sessions) tickets are successfully removed from ticket
		///          cache</returns>
		public bool LogoffSessions(Context ctxt, AccessToken accessToken, IList<Ticket> tickets)
		{
			// Logs off the user's sessions on the first service that gives a definite answer. The
			// result is true on a successful logoff. It is false when a service reports the
			// request unsupported, workspace control untrusted or unlicensed, or that the password
			// must change; those cases count as answers and stop failover. Controller farms and
			// farms without ICA_30 return true without a request.
			if (farmConfig.FarmType == FarmType.AppController)
			{
				WingTraceHelper.NetworkTracer.WriteInformation("logoffApplications: ignoring for AppController");
				return true;
			}

			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			else if (!allowSessionTransactions)
			{
				return true;
			}

			// Device ID and client name are read once here and reused for every service tried.
			var deviceid = ctxt.ClientDeviceInfo.DeviceId;
			var clientName = ctxt.ClientDeviceInfo.ClientName;

			WingTraceHelper.NetworkTracer.WriteInformation("logoffApplications: deviceId={0}, clientName={1}", deviceid, clientName);

			var result = PerformActionOnFirstAvailableService(mpsService => TryLogOffSessions(mpsService, ctxt, accessToken, tickets, deviceid, clientName));

			return result;
		}

		public async Task<bool> LogoffSessionsAsync(Context ctxt, AccessToken accessToken, IList<Ticket> tickets)
		{
			if (farmConfig.FarmType == FarmType.AppController)
			{
				WingTraceHelper.NetworkTracer.WriteInformation("logoffApplications: ignoring for AppController");
				return true;
			}

			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			else if (!allowSessionTransactions)
			{
				return true;
			}

			var deviceid = ctxt.ClientDeviceInfo.DeviceId;
			var clientName = ctxt.ClientDeviceInfo.ClientName;

			WingTraceHelper.NetworkTracer.WriteInformation("logoffApplications: deviceId={0}, clientName={1}", deviceid, clientName);

			var result = await PerformActionOnFirstAvailableServiceAsync(mpsService => TryLogOffSessionsAsync(mpsService, ctxt, accessToken, tickets, deviceid, clientName));

			return result;
		}

		/// <summary>
		/// Runs one logoff on one service and turns the outcome into a ServiceActionResult for
		/// PerformActionOnFirstAvailableService. new ServiceActionResult&lt;bool&gt;(false) uses
		/// the value constructor, because false is not an Exception, so it is a successful answer
		/// of false. A wire error other than an unsupported request returns a failure that marks
		/// the service failed. Unspecified errors return a failure that does not. Other status
		/// errors are rethrown.
		/// </summary>
		private ServiceActionResult<bool> TryLogOffSessions(MPSService mpsService, Context ctxt, AccessToken accessToken, IEnumerable<Ticket> tickets, string deviceid, string clientName)
		{
			LogoffTransaction t = null;
			try
			{
				WingTraceHelper.NetworkTracer.WriteInformation("logoffApplications: server={0}", mpsService);

				t = new LogoffTransaction(IOConfig, mpsService, accessToken, deviceid, clientName, "ica30", "all");
				t.AccessConditions = ctxt.AccessConditions;

				var data = GetTicketsList(ctxt, accessToken, tickets);

				t.TicketsAndTagsToInvalidate = data;
				t.Transact();

				return new ServiceActionResult<bool>(true);
			}
			catch (WireException wex)
			{
				WingTraceHelper.NetworkTracer.WriteError("logoffSessions: {0}", wex);

				if (wex.isEqual("HttpErrorPacket405") || wex.isEqual("CharlotteErrorBadRequest"))
				{
					// Available servers do not support this transaction
					// fail silently.
					wex.logException(t);
					return new ServiceActionResult<bool>(false);
				}

				LogXmlServiceFailedException(t, wex);

				return new ServiceActionResult<bool>(wex, true);
			}
			catch (TransactionStatusException tx)
			{
				WingTraceHelper.NetworkTracer.WriteError("logoffSessions: {0}", tx);

				if (tx.isEqual("WorkspaceControlNotTrusted"))
				{
					// Server who support workspace control return this error in two scenarios.
					// 1. Pcip server whose mode is not set to ssl and the credentials are not specified while connecting to the server.
					// 2. Credentials given are not specifed in the credential tokens list of Nfuse.conf(or uaf.conf) file

					// In both the above cases if reconnectAll option is not specified in .conf(or uaf.conf) file we does not throw any error.
					// Instead return empty list. This allows applications being constantly monitored and any events are relayed to to the user later.

					tx.logException(t);
					return new ServiceActionResult<bool>(false);
				}

				if (tx.isEqual("NotLicensed"))
				{
					// We do not check Workspace Control license when polling for sessions.
					// Which causes us to receive this message if the PCIP Server is not licensed for Workspace Control
					// Suppress session query in this case and give the applications as normal.
					if (t != null)
					{
						WingPrivateLogger.LogWorkspaceControlNotLicensed(tx.RequestClass, t.RequestUrl);
					}

					return new ServiceActionResult<bool>(false);
				}

				if (tx.isEqual("CharlotteErrorUnspecified"))
				{
					LogUnspecifiedError(t, tx);

					return CreateUnspecifiedResult<bool>(tx, t);
				}

				if (tx.isEqual("CharlotteErrorCredentialsMustChange"))
				{
					SetPasswordExpired(accessToken);

					return new ServiceActionResult<bool>(false);
				}

				tx.logException(t);

				throw;
			}
			finally
			{
				UpdateLeasingStatus(mpsService, t);
			}
		}

		/// <summary>
		/// Async twin of TryLogOffSessions with identical result mapping; only the transaction is
		/// awaited.
		/// </summary>
		private async Task<ServiceActionResult<bool>> TryLogOffSessionsAsync(MPSService mpsService, Context ctxt, AccessToken accessToken, IEnumerable<Ticket> tickets, string deviceid, string clientName)
		{
			LogoffTransaction t = null;
			try
			{
				WingTraceHelper.NetworkTracer.WriteInformation("logoffApplications: server={0}", mpsService);

				t = new LogoffTransaction(IOConfig, mpsService, accessToken, deviceid, clientName, "ica30", "all");
				t.AccessConditions = ctxt.AccessConditions;

				var data = GetTicketsList(ctxt, accessToken, tickets);

				t.TicketsAndTagsToInvalidate = data;
				await t.TransactAsync();

				return new ServiceActionResult<bool>(true);
			}
			catch (WireException wex)
			{
				WingTraceHelper.NetworkTracer.WriteError("logoffSessions: {0}", wex);

				if (wex.isEqual("HttpErrorPacket405") || wex.isEqual("CharlotteErrorBadRequest"))
				{
					// Available servers do not support this transaction
					// fail silently.
					wex.logException(t);
					return new ServiceActionResult<bool>(false);
				}

				LogXmlServiceFailedException(t, wex);

				return new ServiceActionResult<bool>(wex, true);
			}
			catch (TransactionStatusException tx)
			{
				WingTraceHelper.NetworkTracer.WriteError("logoffSessions: {0}", tx);

				if (tx.isEqual("WorkspaceControlNotTrusted"))
				{
					// Server who support workspace control return this error in two scenarios.
					// 1. Pcip server whose mode is not set to ssl and the credentials are not specified while connecting to the server.
					// 2. Credentials given are not specifed in the credential tokens list of Nfuse.conf(or uaf.conf) file

					// In both the above cases if reconnectAll option is not specified in .conf(or uaf.conf) file we does not throw any error.
					// Instead return empty list. This allows applications being constantly monitored and any events are relayed to to the user later.

					tx.logException(t);
					return new ServiceActionResult<bool>(false);
				}

				if (tx.isEqual("NotLicensed"))
				{
					// We do not check Workspace Control license when polling for sessions.
					// Which causes us to receive this message if the PCIP Server is not licensed for Workspace Control
					// Suppress session query in this case and give the applications as normal.
					if (t != null)
					{
						WingPrivateLogger.LogWorkspaceControlNotLicensed(tx.RequestClass, t.RequestUrl);
					}

					return new ServiceActionResult<bool>(false);
				}

				if (tx.isEqual("CharlotteErrorUnspecified"))
				{
					LogUnspecifiedError(t, tx);

					return CreateUnspecifiedResult<bool>(tx, t);
				}

				if (tx.isEqual("CharlotteErrorCredentialsMustChange"))
				{
					SetPasswordExpired(accessToken);

					return new ServiceActionResult<bool>(false);
				}

				tx.logException(t);

				throw;
			}
			finally
			{
				UpdateLeasingStatus(mpsService, t);
			}
		}

		/// <summary>
		/// Lets the transaction update the shared tracker for this service; does nothing when no
		/// transaction was built.
		/// </summary>
		private void UpdateLeasingStatus(MPSService service, ParsedTransaction transaction)
		{
			if (transaction != null)
			{
				transaction.UpdateLeasingStatus(LeasingStatusTracker, service);
			}
		}

		/// <summary>
		/// return a unified List of tickets
		/// </summary>
		/// <param name="ctxt">request context, needed for DeviceID, user info</param>
		/// <param name="accessToken">authentication info</param>
		/// <param name="tickets">list of tickets to retrieve</param>
		/// <returns></returns>
		private List<TicketData> GetTicketsList(Context ctxt, AccessToken accessToken, IEnumerable<Ticket> tickets)
		{
			// Cached tickets for this user and farm come first, then the given tickets converted
			// to TicketData. No duplicates are removed. Either part may be absent, so at worst the
			// list is empty.
			List<TicketData> tickets2Return = new List<TicketData>();

			// include the tickets from the session cache as well
			TicketCache cachedTickets = TicketCacheUtilities.GetTicketCacheForSession(ctxt.UserEnvironment, farmConfig.Name, accessToken);

			if (cachedTickets != null)
			{
				tickets2Return.AddRange(cachedTickets.getTickets());
			}
			if (tickets != null)
			{
				tickets2Return.AddRange(tickets.Select(ConvertToTicketData));
			}

			return tickets2Return;
		}

		/// <summary>
		/// Copies a ticket's value and tag into the type sent to the service.
		/// </summary>
		private static TicketData ConvertToTicketData(Ticket ticket)
		{
			return new TicketData { Ticket = ticket.Value, Tag = ticket.Tag };
		}

		/// <summary>
		/// Powers off the named desktop on the first service that answers; the boolean result of
		/// the action is discarded. A null token throws before any service is chosen.
		/// </summary>
		public void PowerOffDesktop(Context ctxt, AccessToken accessToken, string internalName, string displayName)
		{
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}

			PerformActionOnFirstAvailableService(mpsService => TryPowerOffDesktop(mpsService, ctxt, accessToken, internalName, displayName));
		}

		public async Task PowerOffDesktopAsync(Context ctxt, AccessToken accessToken, string internalName, string displayName)
		{
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}

			await PerformActionOnFirstAvailableServiceAsync(mpsService => TryPowerOffDesktopAsync(mpsService, ctxt, accessToken, internalName, displayName));
		}

		/// <summary>
		/// Wire errors mark the service failed and move on. Unspecified errors move on without
		/// marking it. Any other status error is logged and rethrown to the caller.
		/// </summary>
		private ServiceActionResult<bool> TryPowerOffDesktop(MPSService mpsService, Context ctxt, AccessToken accessToken, string internalName, string displayName)
		{
			MachinePowerOffTransaction powerOffTransaction = null;
			try
			{
				powerOffTransaction = CreateMachinePowerOffTransaction(mpsService, ctxt, accessToken, internalName, displayName);
				powerOffTransaction.Transact();

				return new ServiceActionResult<bool>(true);
			}
			catch (WireException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("powerOffDesktop: {0}", e);

				LogXmlServiceFailedException(powerOffTransaction, e);

				return new ServiceActionResult<bool>(e, true);
			}
			catch (TransactionStatusException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("powerOffDesktop: {0}", e);
				if (e.isEqual("CharlotteErrorUnspecified"))
				{
					LogUnspecifiedError(powerOffTransaction, e);
					return CreateUnspecifiedResult<bool>(e, powerOffTransaction);
				}
				else
				{
					e.logException(powerOffTransaction);
					throw;
				}
			}
			finally
			{
				UpdateLeasingStatus(mpsService, powerOffTransaction);
			}
		}

		private async Task<ServiceActionResult<bool>> TryPowerOffDesktopAsync(MPSService mpsService, Context ctxt, AccessToken accessToken, string internalName, string displayName)
		{
			MachinePowerOffTransaction powerOffTransaction = null;
			try
			{
				powerOffTransaction = CreateMachinePowerOffTransaction(mpsService, ctxt, accessToken, internalName, displayName);
				await powerOffTransaction.TransactAsync();

				return new ServiceActionResult<bool>(true);
			}
			catch (WireException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("powerOffDesktop: {0}", e);

				LogXmlServiceFailedException(powerOffTransaction, e);

				return new ServiceActionResult<bool>(e, true);
			}
			catch (TransactionStatusException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("powerOffDesktop: {0}", e);

				if (e.isEqual("CharlotteErrorUnspecified"))
				{
					LogUnspecifiedError(powerOffTransaction, e);
					return CreateUnspecifiedResult<bool>(e, powerOffTransaction);
				}
				else
				{
					e.logException(powerOffTransaction);
					throw;
				}
			}
			finally
			{
				UpdateLeasingStatus(mpsService, powerOffTransaction);
			}
		}

		/// <summary>
		/// Builds the power-off request. Client name and address are added only for services with
		/// ACCEPTS_CLIENT_IDENTITY_FOR_POWER_OFF, and the address only when TryGetClientAddressData
		/// finds one.
		/// </summary>
		private MachinePowerOffTransaction CreateMachinePowerOffTransaction(MPSService mpsService, Context ctxt, AccessToken accessToken, string internalName, string displayName)
		{
			MachinePowerOffTransaction transaction = new MachinePowerOffTransaction(IOConfig, accessToken, mpsService)
			{
				AccessConditions = ctxt.AccessConditions,
				MachineName = internalName,
				DesktopDisplayName = displayName
			};

			bool clientNameSupported = DiscoverCapabilities(mpsService).Contains(MPSServiceCapabilityType.ACCEPTS_CLIENT_IDENTITY_FOR_POWER_OFF);
			if (clientNameSupported)
			{
				transaction.ClientName = ctxt.ClientDeviceInfo.ClientName;

				string clientAddressString, clientAddressTypeString;
				if (TryGetClientAddressData(ctxt.ClientDeviceInfo, out clientAddressString, out clientAddressTypeString))
				{
					transaction.ClientAddress = clientAddressString;
					transaction.ClientAddressType = clientAddressTypeString;
				}
			}

			return transaction;
		}

		/// <summary>
		/// Always throws SourceUnavailableException with lastException as the inner exception. The
		/// leasing message is chosen only when every attempt was a leasing failure and the last
		/// exception is a CharlotteErrorUnspecified status; otherwise the general message is used
		/// and the tried count is logged. Example: with no attempt made and lastException null,
		/// allLeasingFailures is true but the exception check fails, so the general message is used
		/// with a count of 0.
		/// </summary>
		private void HandleAllServicesFailed(Exception lastException, bool allLeasingFailures, int servicesTriedCount)
		{
			string farmName = farmConfig.Name;

			string message;

			if (allLeasingFailures && IsUnspecifiedErrorException(lastException))
			{
				WingPrivateLogger.LogAllXmlServicesFailedLeasing(farmName);
				message = MPSSourceLocaliser.GetAllXmlServicesFailedLeasingMessage(farmName);
			}
			else
			{
				WingPrivateLogger.LogAllXmlServicesFailed(farmName, servicesTriedCount);
				message = MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmName);
			}

			throw new SourceUnavailableException(message, lastException);
		}

		/// <summary>
		/// A null exception or one that is not a status exception counts as not unspecified.
		/// </summary>
		private bool IsUnspecifiedErrorException(Exception exception)
		{
			TransactionStatusException tx = exception as TransactionStatusException;

			return tx != null && tx.isEqual("CharlotteErrorUnspecified");
		}

		/// <summary>
		/// A leasing-mode reply is logged as a leasing failure with the request URL, plus the
		/// request class in brackets when present; for example, class RC appends " [RC]". Any other
		/// unspecified reply is logged as a service that was tried and failed.
		/// </summary>
		private void LogUnspecifiedError(ParsedTransaction transaction, TransactionStatusException tse)
		{
			if (transaction.IsLeasing())
			{
				string farmName = farmConfig.Name;
				string requestClass = (tse.RequestClass == null) ? "" : " [" + tse.RequestClass + "]";
				string transactionUrl = (transaction == null) ? "" : transaction.RequestUrl + requestClass;

				WingPrivateLogger.LogXmlServiceFailedLeasing(farmName, transactionUrl);
			}
			else
			{
				LogXmlServiceTriedException(transaction, tse);
			}
		}

		/// <typeparam name="TResult">The return type of the action to perform</typeparam>
		/// <param name="action">
		///     Function performing the transaction with an MPSService
		///     and converting any WireExceptions or TransactionStatusExceptions to a ServiceActionResult
		/// </param>
		/// <returns>
		///     ServiceActionResult returned by action on the first available MPS service.
		///     If all services all fail a SourceUnavailableException is thrown.
		/// </returns>
		private TResult PerformActionOnFirstAvailableService<TResult>(Func<MPSService, ServiceActionResult<TResult>> action)
		{
			// Calls the action on each service from one selector until it reports success, then
			// returns its result. A failed result updates lastException (the previous one is kept
			// when the result has none), the leasing flag and the tried count. It marks the
			// service failed only when ServiceFailed is set. Exceptions thrown by the action are
			// not caught. After the last service, HandleAllServicesFailed throws, so the default
			// return is never reached.
			Exception lastException = null;
			bool allLeasingFailures = true;
			int servicesTriedCount = 0;
			var serviceSelector = GetServiceSelector();

			foreach (var service in GetServices(serviceSelector))
			{
				var result = action.Invoke(service);
				if (result.Success)
				{
					return result.Result;
				}
				
				lastException = result.Exception ?? lastException;
				allLeasingFailures = allLeasingFailures && result.LeasingFailure;
				servicesTriedCount++;

				if (result.ServiceFailed)
				{
					serviceSelector.markFailed(service);
				}
			}

			HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);

			return default(TResult);
		}

		/// <typeparam name="TResult">The return type of the action to perform</typeparam>
		/// <param name="action">
		///     Function performing the transaction with an MPSService
		///     and converting any WireExceptions or TransactionStatusExceptions to a ServiceActionResult
		/// </param>
		/// <returns>
		///     ServiceActionResult returned by action on the first available MPS service.
		///     If all services all fail a SourceUnavailableException is thrown.
		/// </returns>
		private async Task<TResult> PerformActionOnFirstAvailableServiceAsync<TResult>(Func<MPSService, Task<ServiceActionResult<TResult>>> action)
		{
			// Async twin of PerformActionOnFirstAvailableService with the same bookkeeping; each
			// action is awaited before the next service is requested.
			Exception lastException = null;
			bool allLeasingFailures = true;
			int servicesTriedCount = 0;
			var serviceSelector = GetServiceSelector();

			foreach (var service in GetServices(serviceSelector))
			{
				var result = await action.Invoke(service);
				if (result.Success)
				{
					return result.Result;
				}
				
				lastException = result.Exception ?? lastException;
				allLeasingFailures = allLeasingFailures && result.LeasingFailure;
				servicesTriedCount++;

				if (result.ServiceFailed)
				{
					serviceSelector.markFailed(service);
				}
			}

			HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);

			return default(TResult);
		}

		/// <summary>
		/// Get healthy services (or healthy-looking, but unvisited failed services) usually some distinct balanced
		/// subset for each session but re-filtered on every call; if due, each queried server gets recoverability
		/// check.
		/// </summary>
		/// <param name="serviceSelector">
		///		Service selector to use; a new one is created when null. This argument is required when calling from within a method that already called 
		///		GetServiceSelector() as GetService() is non-repeatable on a selector instance (ServiceSelectorImplExhaustedException)
		/// </param>
		/// <returns></returns>
		private IEnumerable<MPSService> GetServices(ServiceSelector<MPSService> serviceSelector)
		{
			// Lazy: each getService call happens only when the caller's foreach asks for the next
			// item, so an early return stops requesting services.
			if (serviceSelector == null)
				serviceSelector = GetServiceSelector();

			for (var service = serviceSelector.getService(true); service != null; service = serviceSelector.getService(true))
			{
				yield return service;
			}
		}


		/// <summary>
		/// Reports health from stored state only, without making any request. Each service is
		/// healthy unless the pool marks it failed, and is reported with the tracker's last leasing
		/// status.
		/// </summary>
		public FarmHealthStatus GetCachedHealthStatus()
		{
			var serviceHealthStatuses = servicePool.AllServices.Select(GetCachedServerHealth).ToList();
			return new FarmHealthStatus(farmConfig.Name, serviceHealthStatuses);
		}

		/// <summary>
		/// Checks every service concurrently and waits for all of them; results keep the order of
		/// servicePool.AllServices. task.Result does not block here, because WhenAll has already
		/// completed every task.
		/// </summary>
		public async Task<FarmHealthStatus> FindCurrentHealthStatusAsync(bool advancedCheck)
		{
			ReadOnlyCollection<MPSService> services = servicePool.AllServices;
			var tasks = services.Select(service => FindCurrentServerHealthAsync(service, advancedCheck)).ToArray();
			await Task.WhenAll(tasks);

			var serviceHealthStatuses = tasks.Select(task => task.Result).ToList();

			return new FarmHealthStatus(farmConfig.Name, serviceHealthStatuses);
		}

		/// <summary>
		/// Unlike the live check, this reports the tracker's leasing status even for a failed
		/// service.
		/// </summary>
		private ServerHealthStatus GetCachedServerHealth(MPSService mpsService)
		{
			bool healthy = !servicePool.isFailed(mpsService);
			LeasingStatus? leasingStatus = LeasingStatusTracker[mpsService];
			string serverFriendlyName = mpsService.ConnectionConfig.GetFriendlyLocationString();
			return new ServerHealthStatus(serverFriendlyName, healthy, leasingStatus);
		}

		/// <summary>
		/// Runs one check and applies state changes. A service that was failed at the start, passes
		/// and is not in outage is marked recovered. One that was healthy at the start and fails is
		/// marked failed and logged. Unchanged states are left alone. A passing service also has
		/// its zones and outage flag overwritten from the result. A failure returns unhealthy with
		/// no leasing value.
		/// </summary>
		private async Task<ServerHealthStatus> FindCurrentServerHealthAsync(MPSService mpsService,
			bool advancedCheck)
		{
			string serverFriendlyName = mpsService.ConnectionConfig.GetFriendlyLocationString();
			// Read before the check; the transitions below compare against this starting value.
			bool wasFailedAtStart = servicePool.isFailed(mpsService);
			DetailedServerHealthStatus result;

			if (advancedCheck)
			{
				result = await PerformAdvancedHealthCheck(mpsService, wasFailedAtStart);
			}
			else
			{
				result = await PerformBasicHealthCheck(mpsService, wasFailedAtStart);
			}

			if (result.Healthy)
			{
				// A server in cloud outage mode is not marked as recovered here
				if (wasFailedAtStart && !result.InCloudOutageMode)
				{
					servicePool.markRecovered(mpsService);
					WingPrivateLogger.LogXmlServicePassedHealthCheck(farmConfig.Name, serverFriendlyName);
					WingTraceHelper.NetworkTracer.WriteInformation(
						"Farm {0} Server {1} found to have recovered by background health check",
						farmConfig.Name, serverFriendlyName);
				}

				// A basic check sets neither field, so after one ZoneIds becomes null and
				// InCloudOutageMode false; MatchZones then treats the service as having no zones.
				mpsService.ZoneIds = result.ZoneIds;
				mpsService.InCloudOutageMode = result.InCloudOutageMode;
				WingTraceHelper.NetworkTracer.WriteInformation("Farm {0} Server {1} found belonging to zones {2}, and is {3} in cloud outage mode",
					farmConfig.Name, serverFriendlyName, mpsService.ZoneIds?.ToArray().ToArrayString(","), mpsService.InCloudOutageMode? "":"not");
			}
			else
			{
				if (!wasFailedAtStart)
				{
					servicePool.markFailed(mpsService);
					WingPrivateLogger.LogXmlServiceFailedHealthCheck(farmConfig.Name, serverFriendlyName,
						result.FailureDetails);
					WingTraceHelper.NetworkTracer.WriteInformation(
						"Farm {0} Server {1} found to be unavailable by background health check", farmConfig.Name,
						serverFriendlyName);
				}

				return new ServerHealthStatus(serverFriendlyName, false, null);
			}

			return new ServerHealthStatus(serverFriendlyName, result.Healthy, result.LeasingStatus);
		}

		/// <summary>
		/// Sends one capabilities request (RequestLimitCount 1) and treats any reply as healthy.
		/// Error tracing is suppressed for services already marked failed. Only WireException is
		/// converted into an unhealthy result; other exceptions reach the caller.
		/// </summary>
		private async Task<DetailedServerHealthStatus> PerformBasicHealthCheck(MPSService mpsService, bool wasFailedAtStart)
		{
			var transaction = new CapabilitiesTransaction(IOConfig, mpsService, null)
			{
				SuppressErrorTracing = wasFailedAtStart,
				RequestLimitCount = 1
			};
			try
			{
				await transaction.TransactAsync();
				UpdateLeasingStatus(mpsService, transaction);
				return new DetailedServerHealthStatus
				{
					Healthy = true,
					LeasingStatus = transaction.LeasingStatus
				};
			}
			catch (WireException e)
			{
				//Ensure that we mark the service as unhealthy, but don't update the leasing status as this may be
				//a transient 500 error response from an otherwise healthy MPS
				string message = e.CreateLocalisedMessage(transaction, null);
				return new DetailedServerHealthStatus
				{
					Healthy = false,
					FailureDetails = message
				};
			}
		}

		/// <summary>
		/// Sends one farm-data request; a reply yields the zone IDs and outage flag as well as the
		/// leasing status. A wire error means unhealthy without a leasing update. A status error
		/// means unhealthy but still updates leasing, and carries no failure details.
		/// </summary>
		private async Task<DetailedServerHealthStatus> PerformAdvancedHealthCheck(MPSService mpsService, bool wasFailedAtStart)
		{
			var transaction = new ServerFarmDataTransaction(IOConfig, mpsService, null)
			{
				SuppressErrorTracing = wasFailedAtStart,
				RequestLimitCount = 1
			};
			try
			{
				await transaction.TransactAsync();
				UpdateLeasingStatus(mpsService, transaction);
				return new DetailedServerHealthStatus
				{
					Healthy = true,
					LeasingStatus = transaction.LeasingStatus,
					ZoneIds = transaction.FarmZoneIds,
					InCloudOutageMode = transaction.InCloudOutageMode
				};
			}
			catch (WireException e)
			{
				//Ensure that we mark the service as unhealthy, but don't update the leasing status as this may be
				//a transient 500 error response from an otherwise healthy MPS
				string message = e.CreateLocalisedMessage(transaction, null);
				return new DetailedServerHealthStatus
				{
					Healthy = false,
					FailureDetails = message
				};
			}
			catch (TransactionStatusException)
			{
				//Ensure that we mark the service as unhealthy, but do update the leasing status as this error came
				//from the MPS (4xx response codes).
				UpdateLeasingStatus(mpsService, transaction);
				return new DetailedServerHealthStatus
				{
					Healthy = false
				};
			}
		}

		/// <summary>
		/// Result of one health check. Unset fields keep their defaults: LeasingStatus and ZoneIds
		/// are null, InCloudOutageMode is false.
		/// </summary>
		private class DetailedServerHealthStatus
		{
			public bool Healthy { get; set; }
			public LeasingStatus? LeasingStatus { get; set; }
			public string FailureDetails { get; set; }
			public List<string> ZoneIds { get; set; }
			public bool InCloudOutageMode { get; set; }
		}

		/// <summary>
		/// Asks services in turn to assign the named desktop to the user, and returns the host name
		/// from the first that gives a non-null name. Unsupported-request wire errors move on
		/// without marking the service failed; other wire errors mark it. Unspecified errors move
		/// on. Any other status error is logged and rethrown.
		/// </summary>
		public string AssignDesktop(Context ctxt, AccessToken accessToken, string internalName, string displayName)
		{
			Exception lastException = null;

			ServiceSelector<MPSService> ss = GetServiceSelector();

			MPSService mpsService = null;
			string desktopHostName = null;

			DesktopAssignmentTransaction t = null;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (desktopHostName == null)
			{
				bool isLeasingFailure = false;
				try
				{
					mpsService = ss.getService(true);

					if (mpsService != null)
					{
						string clientName = ctxt.ClientDeviceInfo.ClientName;

						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService);
						var isAppProtectedCapable = false;
						if (capabilities.Contains(MPSServiceCapabilityType.APP_PROTECTION_SUPPORTED))
						{
							HttpRequestBase request = HttpContextBaseUtilities.Current.Request;
							if (request.Headers.AllKeys.Any(item => item.Equals("X-Obrotro-AppProtection-Capable", StringComparison.InvariantCultureIgnoreCase)))
							{
								isAppProtectedCapable = true;
							}
						}

						t = new DesktopAssignmentTransaction(IOConfig, mpsService)
								{
									AccessConditions = ctxt.AccessConditions,
									AccessToken = accessToken,
									ClientName = clientName,
									NameToAssign = internalName,
									DesktopDisplayName = displayName,
									AppProtectionCapable = isAppProtectedCapable
								};

						string clientAddressString, clientAddressTypeString;
						if (TryGetClientAddressData(ctxt.ClientDeviceInfo, out clientAddressString, out clientAddressTypeString))
						{
							t.ClientAddress = clientAddressString;
							t.ClientAddressType = clientAddressTypeString;
						}

						t.Transact();

						desktopHostName = t.DesktopHostName;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("assignDesktop: {0}", e);
					lastException = e;

					if (e.isEqual("HttpErrorPacket405") || e.isEqual("CharlotteErrorBadRequest"))
					{
						// Available servers do not support this transaction
						// try again on separate connection
					}
					else
					{
						ss.markFailed(mpsService);
						LogXmlServiceFailedException(t, e);
					}
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("assignDesktop: {0}", e);
					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;
						isLeasingFailure = t.IsLeasing();
						LogUnspecifiedError(t, e);
					}
					else
					{
						e.logException(t);
						throw;
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, t);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			return desktopHostName;
		}

		/// <summary>
		/// Lists the items the user may see on the first service that answers, without icons or
		/// detail attributes. Duplicates by AppName are removed, keeping the first. Returns null
		/// when the reply has no app data. Must-change-password replies expire the password and are
		/// rethrown.
		/// </summary>
		public List<com.obrotro.wing.core.xmlclient.types.App> FindPublishedItemsNoDetails(DeviceInfo devInfo, AccessToken accessToken, AccessConditions accessConditions, string scope)
		{
			ApplistTransaction t = null;

			bool success = false;
			Exception lastException = null;
			ServiceSelector<MPSService> ss = GetServiceSelector();

			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}

			MPSService mpsService = null;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (!success)
			{
				bool isLeasingFailure = false;
				try
				{
					mpsService = ss.getService(true);

					var isAppProtectedCapable = false;
					if (mpsService != null)
					{
						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService, accessToken);
						if (capabilities.Contains(MPSServiceCapabilityType.APP_PROTECTION_SUPPORTED))
						{
							HttpRequestBase request = HttpContextBaseUtilities.Current.Request;
							if (request.Headers.AllKeys.Any(item => item.Equals("X-Obrotro-AppProtection-Capable", StringComparison.InvariantCultureIgnoreCase)))
							{
								isAppProtectedCapable = true;
							}
						}

						bool wildcardClientTypesSupported = capabilities.Contains(MPSServiceCapabilityType.WILDCARD_CLIENT_TYPES);

						t = new ApplistTransaction(IOConfig, accessToken, mpsService)
						{
							Scope = scope,
							ServerType = "all",
							AccessConditions = accessConditions,
							AppProtectionCapable = isAppProtectedCapable
						};

						t.RequestedClientTypes.AddRange(clientTypeStrings);

						if (wildcardClientTypesSupported)
						{
							t.RequestedClientTypes.Add(AllApplicationsClientTypePattern);
						}

						// Streaming farms also ask for the "rade-offline-mode" attribute.
						if (streaming)
						{
							t.DesiredAttributes.Add("rade-offline-mode");
						}
						// we always need the permissions attribute to filter the applications
						t.DesiredAttributes.Add("permissions");

						t.ClientName = devInfo.ClientName;

						string clientAddressString, clientAddressTypeString;
						if (TryGetClientAddressData(devInfo, out clientAddressString, out clientAddressTypeString))
						{
							t.ClientAddress = clientAddressString;
							t.ClientAddressType = clientAddressTypeString;
						}

						t.Transact();

						success = true;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemsNoDetails: {0}", e);
					lastException = e;
					ss.markFailed(mpsService);
					LogXmlServiceFailedException(t, e);
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemsNoDetails: {0}", e);
					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;
						LogUnspecifiedError(t, e);
						isLeasingFailure = t.IsLeasing();
					}
					else if (e.isEqual("CharlotteErrorCredentialsMustChange"))
					{
						SetPasswordExpired(accessToken);
						throw;
					}
					else
					{
						e.logException(t);
						throw;
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, t);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			// Example: AppData A, B, A gives [A, B]; because 2 is less than 3, the warning lists A
			// as duplicated.
			List<com.obrotro.wing.core.xmlclient.types.App> appList = t.AppData == null
					? null
					: t.AppData.GroupBy(app => app.AppName).Select(appGroup => appGroup.First()).ToList();

			if (appList != null && appList.Count < t.AppData.Count)
			{
				var duplicateAppNames = t.AppData.GroupBy(app => app.AppName)
					.Where(appGroup => appGroup.Count() > 1)
					.Select(appGroup => appGroup.First().AppName)
					.ToList();
				Tracer.WriteWarning("FindPublishedItemsNoDetails - Duplicate Apps found: {0}", duplicateAppNames.ToArrayString());
			}

			// The total logged is kept items plus bad ones, counted after duplicates are removed:
			// 2 kept and 1 bad logs 1 of 3.
			int badCount = t.BadAppsCount;
			if (appList != null && badCount > 0)
			{
				WingPrivateLogger.LogPartialEnumeration(badCount, appList.Count + badCount);
			}

			return appList;
		}

		/// <summary>
		/// Async twin of FindPublishedItemsNoDetails with the same request contents, deduplication
		/// and logging; only the transaction is awaited.
		/// </summary>
		public async Task<List<App>> FindPublishedItemsNoDetailsAsync(DeviceInfo devInfo, AccessToken accessToken, AccessConditions accessConditions, string scope)
		{
			ApplistTransaction applistTransaction = null;

			var success = false;
			Exception lastException = null;
			var serviceSelector = GetServiceSelector();

			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}

			MPSService mpsService = null;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (!success)
			{
				bool isLeasingFailure = false;
				try
				{
					mpsService = serviceSelector.getService(true);

					var isAppProtectedCapable = false;
					if (mpsService != null)
					{
						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService, accessToken);
						if (capabilities.Contains(MPSServiceCapabilityType.APP_PROTECTION_SUPPORTED))
						{
							HttpRequestBase request = HttpContextBaseUtilities.Current.Request;
							if (request.Headers.AllKeys.Any(item => item.Equals("X-Obrotro-AppProtection-Capable", StringComparison.InvariantCultureIgnoreCase)))
							{
								isAppProtectedCapable = true;
							}
						}

						bool wildcardClientTypesSupported = capabilities.Contains(MPSServiceCapabilityType.WILDCARD_CLIENT_TYPES);

						applistTransaction = new ApplistTransaction(IOConfig, accessToken, mpsService)
						{
							Scope = scope,
							ServerType = "all",
							AccessConditions = accessConditions,
							AppProtectionCapable = isAppProtectedCapable
						};

						applistTransaction.RequestedClientTypes.AddRange(clientTypeStrings);

						if (wildcardClientTypesSupported)
						{
							applistTransaction.RequestedClientTypes.Add(AllApplicationsClientTypePattern);
						}

						if (streaming)
						{
							applistTransaction.DesiredAttributes.Add("rade-offline-mode");
						}
						// we always need the permissions attribute to filter the applications
						applistTransaction.DesiredAttributes.Add("permissions");

						applistTransaction.ClientName = devInfo.ClientName;

						string clientAddressString, clientAddressTypeString;
						if (TryGetClientAddressData(devInfo, out clientAddressString, out clientAddressTypeString))
						{
							applistTransaction.ClientAddress = clientAddressString;
							applistTransaction.ClientAddressType = clientAddressTypeString;
						}

						await applistTransaction.TransactAsync();

						success = true;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemsNoDetails: {0}", e);
					lastException = e;
					serviceSelector.markFailed(mpsService);
					LogXmlServiceFailedException(applistTransaction, e);
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemsNoDetails: {0}", e);
					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;
						LogUnspecifiedError(applistTransaction, e);
						isLeasingFailure = applistTransaction.IsLeasing();
					}
					else if (e.isEqual("CharlotteErrorCredentialsMustChange"))
					{
						SetPasswordExpired(accessToken);
						throw;
					}
					else
					{
						e.logException(applistTransaction);
						throw;
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, applistTransaction);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			List<App> appList = applistTransaction.AppData == null
				? null
				: applistTransaction.AppData.GroupBy(app => app.AppName).Select(appGroup => appGroup.First()).ToList();

			if (appList != null && appList.Count < applistTransaction.AppData.Count)
			{
				var duplicateAppNames = applistTransaction.AppData.GroupBy(app => app.AppName)
					.Where(appGroup => appGroup.Count() > 1)
					.Select(appGroup => appGroup.First().AppName)
					.ToList();
				Tracer.WriteWarning("FindPublishedItemsNoDetails - Duplicate Apps found: {0}", duplicateAppNames.ToArrayString());
			}

			int badCount = applistTransaction.BadAppsCount;
			if (appList != null && badCount > 0)
			{
				WingPrivateLogger.LogPartialEnumeration(badCount, appList.Count + badCount);
			}

			return appList;
		}

		/// <summary>
		/// Fetches detail attributes and icons for the named apps. The names are split into
		/// separate requests with MAX_APPNAMES_PER_REQUEST as the chunk size, each chunk with its
		/// own failover loop, and all replies are merged into one map keyed by AppName. Chunks
		/// whose first entry is null are skipped. A failure in any chunk throws and discards what
		/// earlier chunks found.
		/// </summary>
		public Dictionary<string, App> FindPublishedItemDetails(string[] appNames)
		{
			if (appNames == null)
			{
				throw new ArgumentNullException("appNames");
			}

			Dictionary<string, App> foundItems = new Dictionary<string, App>();
			foreach (string[] appNamesChunk in appNames.ChunkToArrays(MAX_APPNAMES_PER_REQUEST))
			{
				if (appNamesChunk[0] != null)
				{
					FindPublishedItemDetails(foundItems, appNamesChunk);
				}
			}
			return foundItems;
		}

		/// <summary>
		/// Async twin; it also skips null or empty chunks before checking the first entry.
		/// </summary>
		public async Task<Dictionary<string, App>> FindPublishedItemDetailsAsync(string[] appNames)
		{
			if (appNames == null)
			{
				throw new ArgumentNullException("appNames");
			}

			var foundItems = new Dictionary<string, App>();

			foreach (var appNamesChunk in appNames.ChunkToArrays(MAX_APPNAMES_PER_REQUEST))
			{
				if (appNamesChunk != null && appNamesChunk.Length > 0 && appNamesChunk[0] != null)
				{
					await FindPublishedItemDetailsAsync(foundItems, appNamesChunk);
				}
			}

			return foundItems;
		}

		/// <summary>
		/// Makes the request for one chunk with an AllUserToken rather than a user token, asking
		/// for defaults, file type and desktop info. The icon form depends on capabilities:
		/// full-icon-hash when both multi-image and full-hash are supported, high-colour icons when
		/// only multi-image is, and the single "icon" attribute otherwise. Unspecified errors move
		/// on, wire errors mark the service failed, and other status errors are rethrown.
		/// </summary>
		private void FindPublishedItemDetails(Dictionary<string, App> dest, IList<string> appNames)
		{
			if (Tracer.TraceVerbose)
			{
				Tracer.WriteVerbose("Retrieving AppDetails for appNames: {0}", appNames.ToArrayString());
			}

			ApplistTransaction t = null;

			bool success = false;
			Exception lastException = null;
			ServiceSelector<MPSService> ss = GetServiceSelector();
			MPSService mpsService = null;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (!success)
			{
				bool isLeasingFailure = false;
				try
				{
					mpsService = ss.getService(true);

					if (mpsService != null)
					{
						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService);
						bool multiImageIconsSupported = capabilities.Contains(MPSServiceCapabilityType.MULTI_IMAGE_ICONS);
						bool fullIconHashSupported = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_HASH);
						bool wildcardClientTypesSupported = capabilities.Contains(MPSServiceCapabilityType.WILDCARD_CLIENT_TYPES);

						t = new ApplistTransaction(IOConfig, new AllUserToken(), mpsService)
						{
							ServerType = "all"
						};

						t.RequestedClientTypes.AddRange(clientTypeStrings);

						if (wildcardClientTypesSupported)
						{
							t.RequestedClientTypes.Add(AllApplicationsClientTypePattern);
						}

						t.DesiredAttributes.Add("defaults");
						t.DesiredAttributes.Add("file-type");
						t.DesiredAttributes.Add("desktop-info");
						if (multiImageIconsSupported)
						{
							if (fullIconHashSupported)
							{
								t.DesiredAttributes.Add("full-icon-hash");
							}
							else
							{
								SetDesiredHighColorIconData(t);
							}
						}
						else
						{
							t.DesiredAttributes.Add("icon");
						}
						t.RequestAppNames.AddRange(appNames);

						t.Transact();

						success = true;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemDetails: {0}", e);
					lastException = e;
					ss.markFailed(mpsService);
					LogXmlServiceFailedException(t, e);
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemDetails: {0}", e);
					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;
						LogUnspecifiedError(t, e);
						isLeasingFailure = t.IsLeasing();
					}
					else
					{
						e.logException(t);
						throw;
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, t);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			List<App> appList = t.AppData;
			if (appList != null)
			{
				int badCount = t.BadAppsCount;
				if (badCount > 0)
				{
					WingPrivateLogger.LogPartialEnumeration(badCount, appList.Count + badCount);
				}

				foreach (App a in appList)
				{
					// A later entry with the same AppName overwrites an earlier one, including
					// across chunks.
					dest[a.AppName] = a;
				}
			}
		}

		private async Task FindPublishedItemDetailsAsync(Dictionary<string, App> dest, IList<string> appNames)
		{
			if (Tracer.TraceVerbose)
			{
				Tracer.WriteVerbose("Retrieving AppDetails for appNames: {0}", appNames.ToArrayString());
			}

			ApplistTransaction transaction = null;

			var success = false;
			Exception lastException = null;
			var serviceSelector = GetServiceSelector();
			MPSService mpsService = null;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (!success)
			{
				var isLeasingFailure = false;
				try
				{
					mpsService = serviceSelector.getService(true);

					if (mpsService != null)
					{
						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService);
						bool multiImageIconsSupported = capabilities.Contains(MPSServiceCapabilityType.MULTI_IMAGE_ICONS);
						bool fullIconHashSupported = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_HASH);
						bool wildcardClientTypesSupported = capabilities.Contains(MPSServiceCapabilityType.WILDCARD_CLIENT_TYPES);

						transaction = new ApplistTransaction(IOConfig, new AllUserToken(), mpsService)
						{
							ServerType = "all"
						};

						transaction.RequestedClientTypes.AddRange(clientTypeStrings);

						if (wildcardClientTypesSupported)
						{
							transaction.RequestedClientTypes.Add(AllApplicationsClientTypePattern);
						}

						transaction.DesiredAttributes.Add("defaults");
						transaction.DesiredAttributes.Add("file-type");
						transaction.DesiredAttributes.Add("desktop-info");
						if (multiImageIconsSupported)
						{
							if (fullIconHashSupported)
							{
								transaction.DesiredAttributes.Add("full-icon-hash");
							}
							else
							{
								SetDesiredHighColorIconData(transaction);
							}
						}
						else
						{
							transaction.DesiredAttributes.Add("icon");
						}
						transaction.RequestAppNames.AddRange(appNames);

						await transaction.TransactAsync();

						success = true;
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemDetails: {0}", e);
					lastException = e;
					serviceSelector.markFailed(mpsService);
					LogXmlServiceFailedException(transaction, e);
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemDetails: {0}", e);
					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;
						LogUnspecifiedError(transaction, e);
						isLeasingFailure = transaction.IsLeasing();
					}
					else
					{
						e.logException(transaction);
						throw;
					}
				}
				finally
				{
					UpdateLeasingStatus(mpsService, transaction);
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			List<App> appList = transaction.AppData;
			if (appList != null)
			{
				int badCount = transaction.BadAppsCount;
				if (badCount > 0)
				{
					WingPrivateLogger.LogPartialEnumeration(badCount, appList.Count + badCount);
				}

				foreach (App a in appList)
				{
					dest[a.AppName] = a;
				}
			}
		}

		/// <summary>
		/// Same chunking as FindPublishedItemDetails, returning one ImageData per app that received
		/// usable icon data.
		/// </summary>
		public Dictionary<string, ImageData> FindPublishedItemIcons(IEnumerable<string> appNames)
		{
			if (appNames == null)
			{
				throw new ArgumentNullException("appNames");
			}

			var foundItems = new Dictionary<string, ImageData>();
			foreach (string[] appNamesChunk in appNames.ChunkToArrays(MAX_APPNAMES_PER_REQUEST))
			{
				if (appNamesChunk[0] != null)
				{
					FindPublishedItemIcons(foundItems, appNamesChunk);
				}
			}
			return foundItems;
		}

		public async Task<Dictionary<string, ImageData>> FindPublishedItemIconsAsync(IEnumerable<string> appNames)
		{
			if (appNames == null)
			{
				throw new ArgumentNullException("appNames");
			}

			var foundItems = new Dictionary<string, ImageData>();

			foreach (var appNamesChunk in appNames.ChunkToArrays(MAX_APPNAMES_PER_REQUEST))
			{
				if (appNamesChunk[0] != null)
				{
					await FindPublishedItemIconsAsync(foundItems, appNamesChunk);
				}
			}

			return foundItems;
		}

		/// <summary>
		/// Fetches icons for one chunk in up to two requests, full icon data then multi-image icon
		/// data, chosen by RequestFullIconDataByPreference. NONE fetches only multi-image icons.
		/// FULL_ONLY fetches only full data, falling back to multi-image icons when the service
		/// lacks FULL_ICON_DATA. Any other value fetches full data when supported, then multi-image
		/// icons. Progress survives failover: if the full fetch succeeded and the multi fetch hit a
		/// wire error, the next service does only the multi fetch.
		/// </summary>
		private void FindPublishedItemIcons(Dictionary<string, ImageData> dest, IEnumerable<string> appNames)
		{
			ApplistTransaction t = null;
			Exception lastException = null;
			FullIconDataType fullIconDataTypeRequested = globalConfig.RequestFullIconDataByPreference;
			ServiceSelector<MPSService> ss = GetServiceSelector();
			var appData = new Dictionary<string, App>();

			MPSService mpsService = null;

			// Each flag starts as already fetched when the preference does not want that kind of
			// icon; the loop runs until both flags are set.
			bool fullIconsFetched = fullIconDataTypeRequested == FullIconDataType.NONE;
			bool multiIconsFetched = fullIconDataTypeRequested == FullIconDataType.FULL_ONLY;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (!fullIconsFetched || !multiIconsFetched)
			{
				bool isLeasingFailure = false;

				try
				{
					mpsService = ss.getService(true);

					if (mpsService != null)
					{
						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService);

						bool multiImageIconsSupported = capabilities.Contains(MPSServiceCapabilityType.MULTI_IMAGE_ICONS);
						bool fullIconHashSupported = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_HASH);
						bool fullIconDataSupported = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_DATA);

						if ((!multiImageIconsSupported) || (!fullIconHashSupported))
						{
							// Icons don't work until the we use an XML service that has both these capabilities
							throw new SourceIOException("Icons are only requested separately for farms that support multi-image-icons and full-icon-hash");
						}

						if (!fullIconsFetched)
						{
							if (fullIconDataSupported)
							{
								t = FetchPublishedItemsFullIconData(mpsService, appNames);
								fullIconsFetched = true;
								SetAppFullIconData(t, appData);
							}
							else
							{
								fullIconsFetched = true;
								multiIconsFetched = false; // it makes no sense to request full and multi
							}
						}

						if (!multiIconsFetched)
						{
							t = FetchPublishedItemsMultiIconData(mpsService, appNames);
							multiIconsFetched = true;
							UpdateAppMultiImageIconData(t, appData);
						}
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemIcons: {0}", e);
					lastException = e;
					ss.markFailed(mpsService);
					LogXmlServiceFailedException(t, e);
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemIcons: {0}", e);

					// The corrupt-icon status ends the whole chunk: every requested name gets
					// MissingImage, and anything already fetched into appData is dropped.
					if (IsCorruptXenApp65IconError(e, appNames))
					{
						// As this farm is essentially dead report all apps as not having icons (must not throw !)
						foreach (string appName in appNames)
						{
							dest[appName] = ImageData.MissingImage;
						}
						return;
					}

					if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;
						LogUnspecifiedError(t, e);
						isLeasingFailure = t.IsLeasing();
					}
					else
					{
						e.logException(t);
						throw;
					}
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			// Copy the apps
			foreach (KeyValuePair<string, App> pair in appData)
			{
				// Apps without usable icon data never reach appData, so they get no entry in dest.
				dest[pair.Key] = new ImageData(pair.Value);
			}
		}

		/// <summary>
		/// Async twin of the icon fetch. The continue below jumps to the loop test, which ends the
		/// loop because both flags are then set; that pass is not counted.
		/// </summary>
		private async Task FindPublishedItemIconsAsync(Dictionary<string, ImageData> dest, IEnumerable<string> appNames)
		{
			ApplistTransaction transaction = null;
			Exception lastException = null;
			FullIconDataType fullIconDataTypeRequested = globalConfig.RequestFullIconDataByPreference;
			ServiceSelector<MPSService> xmlServiceSelector = GetServiceSelector();
			var appData = new Dictionary<string, App>();
			MPSService mpsService = null;
			bool fullIconsFetched = fullIconDataTypeRequested == FullIconDataType.NONE;
			bool multiIconsFetched = fullIconDataTypeRequested == FullIconDataType.FULL_ONLY;

			bool allLeasingFailures = true;
			int servicesTriedCount = 0;

			while (!fullIconsFetched || !multiIconsFetched)
			{
				bool isLeasingFailure = false;

				try
				{
					mpsService = xmlServiceSelector.getService(true);

					if (mpsService != null)
					{
						List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService);

						bool multiImageIconsSupported = capabilities.Contains(MPSServiceCapabilityType.MULTI_IMAGE_ICONS);
						bool fullIconHashSupported = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_HASH);
						bool fullIconDataSupported = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_DATA);

						if (!multiImageIconsSupported || !fullIconHashSupported)
						{
							// Icons don't work until the we use an XML service that has both these capabilities
							throw new SourceIOException("Icons are only requested separately for farms that support multi-image-icons and full-icon-hash");
						}

						if (!fullIconsFetched)
						{
							if (fullIconDataSupported)
							{
								transaction = await FetchPublishedItemsFullIconDataAsync(mpsService, appNames);
								fullIconsFetched = true;
								SetAppFullIconData(transaction, appData);
							}
							else
							{
								fullIconsFetched = true;
								multiIconsFetched = false; // it makes no sense to request full and multi
							}
						}

						if (multiIconsFetched)
						{
							continue;
						}

						transaction = await FetchPublishedItemsMultiIconDataAsync(mpsService, appNames);
						multiIconsFetched = true;
						UpdateAppMultiImageIconData(transaction, appData);
					}
					else
					{
						HandleAllServicesFailed(lastException, allLeasingFailures, servicesTriedCount);
					}
				}
				catch (WireException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemIcons: {0}", e);
					lastException = e;
					xmlServiceSelector.markFailed(mpsService);
					LogXmlServiceFailedException(transaction, e);
				}
				catch (TransactionStatusException e)
				{
					WingTraceHelper.NetworkTracer.WriteError("findPublishedItemIcons: {0}", e);

					if (IsCorruptXenApp65IconError(e, appNames))
					{
						// As this farm is essentially dead report all apps as not having icons (must not throw !)
						foreach (string appName in appNames)
						{
							dest[appName] = ImageData.MissingImage;
						}
						return;
					}
					else if (e.isEqual("CharlotteErrorUnspecified"))
					{
						lastException = e;
						LogUnspecifiedError(transaction, e);
						isLeasingFailure = transaction.IsLeasing();
					}
					else
					{
						e.logException(transaction);
						throw;
					}
				}

				allLeasingFailures &= isLeasingFailure;
				servicesTriedCount++;
			}

			// Copy the apps
			foreach (KeyValuePair<string, App> pair in appData)
			{
				dest[pair.Key] = new ImageData(pair.Value);
			}
		}

		/// <summary>
		/// True only for a CharlotteErrorUnspecified status carrying exactly the browser and
		/// internal error codes compared here. A match is also written to the private log with the
		/// app names.
		/// </summary>
		private bool IsCorruptXenApp65IconError(TransactionStatusException tse, IEnumerable<string> appNames)
		{
			bool isCorruptXenApp65IconError = tse.isEqual("CharlotteErrorUnspecified") &&
												"0x00000024" == tse.BrowserError &&
												"0x80000007" == tse.InternalError;

			if (isCorruptXenApp65IconError)
			{
				WingPrivateLogger.LogXmlServiceCorruptXA65Icon(farmConfig.Name, appNames.ToArrayString());
			}

			return isCorruptXenApp65IconError;
		}

		/// <summary>
		/// Adds each app whose full icon data has at least one byte, replacing any earlier entry;
		/// apps without it are only traced. AppData must not be null, since it is enumerated
		/// directly.
		/// </summary>
		private static void SetAppFullIconData(ApplistTransaction transaction, Dictionary<string, App> appData)
		{
			List<App> apps = transaction.AppData;
			LogPartialApplistEnumeration(apps, transaction);
			foreach (var app in apps)
			{
				if (app.FullIconData != null && app.FullIconData.Data != null && app.FullIconData.Data.Length > 0)
				{
					appData[app.AppName] = app;
				}
				else
				{
					WingTraceHelper.NetworkTracer.WriteWarning("full-icon-data response missing full-icon-data for app: {0}", app.AppName);
				}
			}
		}

		/// <summary>
		/// Merges multi-image icon data. An app already holding full icon data keeps that entry and
		/// gains the icon data. A new app is added as it is. Apps with no icon data are traced and
		/// left out.
		/// </summary>
		private static void UpdateAppMultiImageIconData(ApplistTransaction transaction, Dictionary<string, App> appData)
		{
			List<App> apps = transaction.AppData;
			LogPartialApplistEnumeration(apps, transaction);
			foreach (App app in apps)
			{
				if (app.IconData.IsNullOrEmpty())
				{
					WingTraceHelper.NetworkTracer.WriteWarning("icon-data response missing icon-data for app: {0}", app.AppName);
				}
				else
				{
					App cachedApp;
					if (appData.TryGetValue(app.AppName, out cachedApp))
					{
						cachedApp.IconData = app.IconData;
					}
					else
					{
						appData[app.AppName] = app;
					}
				}
			}
		}

		/// <summary>
		/// Logs a partial enumeration when the reply dropped bad apps; the total is the items plus
		/// the bad ones.
		/// </summary>
		private static void LogPartialApplistEnumeration(List<App> items, ApplistTransaction transaction)
		{
			int badCount = transaction.BadAppsCount;
			if (items != null && badCount > 0)
			{
				WingPrivateLogger.LogPartialEnumeration(badCount, items.Count + badCount);
			}
		}

		/// <summary>
		/// Full-icon-data request for one chunk. Leasing state is updated even when the request
		/// throws, and the exception then passes to the caller.
		/// </summary>
		private ApplistTransaction FetchPublishedItemsFullIconData(MPSService mpsService, IEnumerable<string> appNames)
		{
			ApplistTransaction transaction = CreatePublishedItemsIconDataTransaction(mpsService, appNames);
			transaction.DesiredAttributes.Add("full-icon-data");
			try
			{
				transaction.Transact();
			}
			finally
			{
				UpdateLeasingStatus(mpsService, transaction);
			}
			return transaction;
		}

		private async Task<ApplistTransaction> FetchPublishedItemsFullIconDataAsync(MPSService mpsService, IEnumerable<string> appNames)
		{
			ApplistTransaction transaction = CreatePublishedItemsIconDataTransaction(mpsService, appNames);
			transaction.DesiredAttributes.Add("full-icon-data");
			try
			{
				await transaction.TransactAsync();
			}
			finally
			{
				UpdateLeasingStatus(mpsService, transaction);
			}
			return transaction;
		}

		/// <summary>
		/// High-colour icon request built the same way, with the same leasing update on success or
		/// failure.
		/// </summary>
		private ApplistTransaction FetchPublishedItemsMultiIconData(MPSService mpsService, IEnumerable<string> appNames)
		{
			ApplistTransaction transaction = CreatePublishedItemsIconDataTransaction(mpsService, appNames);
			SetDesiredHighColorIconData(transaction);
			try
			{
				transaction.Transact();
			}
			finally
			{
				UpdateLeasingStatus(mpsService, transaction);
			}
			return transaction;
		}

		private async Task<ApplistTransaction> FetchPublishedItemsMultiIconDataAsync(MPSService mpsService, IEnumerable<string> appNames)
		{
			ApplistTransaction transaction = CreatePublishedItemsIconDataTransaction(mpsService, appNames);
			SetDesiredHighColorIconData(transaction);
			try
			{
				await transaction.TransactAsync();
			}
			finally
			{
				UpdateLeasingStatus(mpsService, transaction);
			}
			return transaction;
		}

		/// <summary>
		/// Common part of both icon requests: all-user token, the configured client types, server
		/// type "all" and the chunk's names. No wildcard client type is added here.
		/// </summary>
		private ApplistTransaction CreatePublishedItemsIconDataTransaction(MPSService mpsService, IEnumerable<string> appNames)
		{
			ApplistTransaction applistTransaction = new ApplistTransaction(IOConfig, new AllUserToken(), mpsService);

			applistTransaction.RequestedClientTypes.AddRange(clientTypeStrings);
			applistTransaction.ServerType = "all";
			applistTransaction.RequestAppNames.AddRange(appNames);
			return applistTransaction;
		}

		/// <summary>
		/// Always adds the default entry, then one entry for each size bit set in
		/// RequestedHighColorIconSizes. Example: a mask with SIZE_16 and SIZE_48 set adds the 16
		/// and 48 entries, three entries in all.
		/// </summary>
		private void SetDesiredHighColorIconData(ApplistTransaction transaction)
		{
			// to support high color icons you must:
			// 1) request the default size
			// 2) GLOBALLY REJECT raw format icons
			// 3) request your selected high color sizes

			//this is the low color default
			transaction.AddDesiredIcon("32", "4", "raw");

			HighColorIcons highColorIconSizes = globalConfig.RequestedHighColorIconSizes;
			int highColorIconSizeBitMask = highColorIconSizes.getSizes();
			if ((highColorIconSizeBitMask & HighColorIcons.SIZE_16) != 0)
			{
				transaction.AddDesiredIcon("16", "32", "raw");
			}
			if ((highColorIconSizeBitMask & HighColorIcons.SIZE_32) != 0)
			{
				transaction.AddDesiredIcon("32", "32", "raw");
			}
			if ((highColorIconSizeBitMask & HighColorIcons.SIZE_48) != 0)
			{
				transaction.AddDesiredIcon("48", "32", "raw");
			}
		}

		/// <summary>
		/// The first call asks the first available service whether it has INLINE_WORKFLOW and
		/// caches the answer; later calls return the cache. The cache is a plain nullable field,
		/// read and written without a lock.
		/// </summary>
		public bool IsWorkflowSupported()
		{
			if (isWorkflowSupported == null)
			{
				isWorkflowSupported = PerformActionOnFirstAvailableService(TryGetIsWorkflowSupported);
			}
			return isWorkflowSupported.Value;
		}

		/// <summary>
		/// Any exception from capability discovery is not converted into a failure result and
		/// reaches the caller.
		/// </summary>
		private ServiceActionResult<bool> TryGetIsWorkflowSupported(MPSService mpsService)
		{
			List<MPSServiceCapabilityType> capabilities = DiscoverCapabilities(mpsService);
			bool workflowSupported = capabilities.Contains(MPSServiceCapabilityType.INLINE_WORKFLOW);
			return new ServiceActionResult<bool>(workflowSupported);
		}

		/// <summary>
		/// Sends the subscription action for one item to the first service that answers, and
		/// returns the new status and any workflow question.
		/// </summary>
		public SubscriptionEventResponse PerformSubscriptionAction(AccessToken accessToken, string internalName,
			SubscriptionAction action, string userQuestionResponse = null)
		{
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}

			return PerformActionOnFirstAvailableService(mpsService =>
				TryPerformSubscriptionAction(mpsService, accessToken, internalName, action, userQuestionResponse));
		}

		/// <summary>
		/// Wire errors become a failure result through the exception constructor, whose default
		/// marks the service failed. Unspecified errors move on without marking it. Other status
		/// errors are rethrown.
		/// </summary>
		private ServiceActionResult<SubscriptionEventResponse> TryPerformSubscriptionAction(MPSService mpsService, AccessToken accessToken,
			string internalName, SubscriptionAction action, string userQuestionResponse)
		{
			SubscriptionEventTransaction subscriptionEventTransaction = null;
			try
			{
				subscriptionEventTransaction = new SubscriptionEventTransaction(IOConfig, mpsService)
				{
					AccessToken = accessToken,
					InName = internalName,
					SubscriptionAction = action,
					UserQuestionResponse = userQuestionResponse
				};
				subscriptionEventTransaction.Transact();

				var subscriptionEventResponse = new SubscriptionEventResponse
				{
					InName = internalName,
					SubscriptionId = subscriptionEventTransaction.SubscriptionId,
					Status = subscriptionEventTransaction.SubscriptionStatus,
					StatusMessage = subscriptionEventTransaction.SubscriptionStatusMessage,
					WorkflowQuestion = subscriptionEventTransaction.WorkflowQuestion,
					WorkflowQuestionUrl = subscriptionEventTransaction.WorkflowQuestionUrl
				};

				return new ServiceActionResult<SubscriptionEventResponse>(subscriptionEventResponse);
			}
			catch (WireException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("SubscriptionEvent: {0}", e);

				LogXmlServiceFailedException(subscriptionEventTransaction, e);

				return new ServiceActionResult<SubscriptionEventResponse>(e);
			}
			catch (TransactionStatusException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("SubscriptionEvent: {0}", e);

				if (e.isEqual("CharlotteErrorUnspecified"))
				{
					LogUnspecifiedError(subscriptionEventTransaction, e);

					return CreateUnspecifiedResult<SubscriptionEventResponse>(e, subscriptionEventTransaction);
				}

				e.logException(subscriptionEventTransaction);

				throw;
			}
			finally
			{
				UpdateLeasingStatus(mpsService, subscriptionEventTransaction);
			}
		}

		/// <summary>
		/// Asks for the state of one item and returns the entry whose InName equals internalName
		/// exactly (ordinal), or null when the reply has none. An empty internalName is rejected as
		/// well as a null one.
		/// </summary>
		public SubscriptionState GetSubscriptionState(AccessToken accessToken, string internalName, string subscriptionId = null,
			string locale = null)
		{
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}
			if (string.IsNullOrEmpty(internalName))
			{
				throw new ArgumentNullException("internalName");
			}

			var subscriptionStates = PerformActionOnFirstAvailableService(mpsService =>
				TryGetSubscriptionStates(mpsService, accessToken, locale, internalName, subscriptionId));

			var state = subscriptionStates.FirstOrDefault(s => s.InName.Equals(internalName, StringComparison.Ordinal));

			return state;
		}

		/// <summary>
		/// Returns the states of all the user's subscriptions from the first service that answers.
		/// </summary>
		public List<SubscriptionState> GetSubscriptionStates(AccessToken accessToken, string locale = null)
		{
			if (accessToken == null)
			{
				throw new ArgumentNullException("accessToken");
			}

			var subscriptionStates = PerformActionOnFirstAvailableService(mpsService =>
				TryGetSubscriptionStates(mpsService, accessToken, locale));

			return subscriptionStates;
		}

		/// <summary>
		/// Converts the reply's subscription states to the returned SubscriptionState type, copying
		/// name, status and message. internalName and subscriptionId are null for the all-states
		/// query.
		/// </summary>
		private ServiceActionResult<List<SubscriptionState>> TryGetSubscriptionStates(MPSService mpsService, AccessToken accessToken,
			string locale, string internalName = null, string subscriptionId = null)
		{
			SubscriptionStatusTransaction subscriptionStatusTransaction = null;
			try
			{
				subscriptionStatusTransaction = new SubscriptionStatusTransaction(IOConfig, mpsService)
				{
					AccessToken = accessToken,
					InName = internalName,
					SubscriptionId = subscriptionId,
					Locale = locale
				};
				subscriptionStatusTransaction.Transact();

				List<SubscriptionState> subscriptionStates = subscriptionStatusTransaction.SubscriptionStates
					.Select(nfuseSubscriptionState => new SubscriptionState
					{
						InName = nfuseSubscriptionState.InName,
						Status = nfuseSubscriptionState.Status,
						StatusMessage = nfuseSubscriptionState.StatusMessage
					}).ToList();

				return new ServiceActionResult<List<SubscriptionState>>(subscriptionStates);
			}
			catch (WireException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("SubscriptionStatus: {0}", e);

				LogXmlServiceFailedException(subscriptionStatusTransaction, e);

				return new ServiceActionResult<List<SubscriptionState>>(e);
			}
			catch (TransactionStatusException e)
			{
				WingTraceHelper.NetworkTracer.WriteError("SubscriptionStatus: {0}", e);

				if (e.isEqual("CharlotteErrorUnspecified"))
				{
					LogUnspecifiedError(subscriptionStatusTransaction, e);

					return CreateUnspecifiedResult<List<SubscriptionState>>(e, subscriptionStatusTransaction);
				}

				e.logException(subscriptionStatusTransaction);

				throw;
			}
			finally
			{
				UpdateLeasingStatus(mpsService, subscriptionStatusTransaction);
			}
		}

		/// <summary>
		/// Gets the client address from the device info, passing TrustClientSuppliedAddresses to
		/// getAddress, and converts its type to the XML address type. Returns false, with both
		/// outputs null, when there is no address or the type has no XML form.
		/// </summary>
		private bool TryGetClientAddressData(DeviceInfo devInfo, out string clientAddressString, out string clientAddressTypeString)
		{
			clientAddressString = null;
			clientAddressTypeString = null;
			bool trustHeaders = globalConfig.TrustClientSuppliedAddresses;

			Address address = devInfo.getAddress(trustHeaders);
			if (address == null)
			{
				return false;
			}

			XMLAddressType xaType = XMLAddressType.convert(address.getType());
			if (xaType == null)
			{
				return false;
			}

			clientAddressString = address.ToString();
			clientAddressTypeString = xaType.ToString();

			return true;
		}

		/// <summary>
		/// Get a service selector for a single request.
		/// </summary>
		/// <returns>Service selector for one client request</returns>
		private ServiceSelector<MPSService> GetServiceSelector()
		{
			// Returns a new selector from the shared pool on each call; the retrying methods keep
			// one selector for the whole of a request.
			return servicePool.getServiceSelector();
		}

		/// <summary>
		/// Disposes the I/O settings once and clears the property, so repeated calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (IOConfig != null)
			{
				IOConfig.dispose();
				IOConfig = null;
			}
		}

		/// <summary>
		/// The URL comes from the exception if it has one, otherwise from the transaction,
		/// otherwise it is null.
		/// </summary>
		private static void LogXmlServiceFailedException(ParsedTransaction transaction, WireException e)
		{
			CloudTraceHelper.Tracer.WriteWarning(
				"Failed to connect to the XML Service at '{0}' (errorid: '{1}'). Service has been temporarily removed from the list of active services.",
				e.RequestUrl ?? transaction?.RequestUrl, e.ErrorId);

			e.logException(transaction, MPSSourceLocaliser.GetXmlServiceFailed());
		}

		/// <summary>
		/// Logs a service that answered with an error status; the exception's URL takes precedence
		/// over the transaction's.
		/// </summary>
		private static void LogXmlServiceTriedException(ParsedTransaction transaction, TransactionStatusException e)
		{
			CloudTraceHelper.Tracer.WriteWarning("Call to the XML Service at '{0}' failed with error id '{1}'.",
				e.RequestUrl ?? transaction?.RequestUrl, e.XmlErrorId);

			e.logException(transaction, MPSSourceLocaliser.GetXmlServiceTried());
		}

		/// <summary>
		/// Only PasswordBasedToken tokens are expired; other tokens are left unchanged.
		/// </summary>
		private static void SetPasswordExpired(AccessToken ac)
		{
			PasswordBasedToken token = ac as PasswordBasedToken;

			if (token != null)
			{
				token.ExpirePassword();
			}
		}

		/// <summary>
		/// Builds a failure that leaves the service unmarked, with the leasing flag read from the
		/// transaction, so the transaction must not be null.
		/// </summary>
		private ServiceActionResult<T> CreateUnspecifiedResult<T>(TransactionStatusException tse, ParsedTransaction transaction)
		{
			return new ServiceActionResult<T>(tse, false, transaction.IsLeasing());
		}

		/// <summary>
		/// Delegates to CapabilitiesDiscoverer with this farm's I/O settings and leasing tracker;
		/// the optional token is passed on as given.
		/// </summary>
		internal List<MPSServiceCapabilityType> DiscoverCapabilities(MPSService mpsService, AccessToken accessToken = null)
		{
			return CapabilitiesDiscoverer.discoverCapabilities(mpsService, IOConfig, accessToken, LeasingStatusTracker);
		}

		/// <summary>
		/// Strategy used by CheckAccessTokenImpl. CheckAccess or CheckAccessAsync runs one request
		/// on a service, CatchTransactionStatusException maps a status error to a result, and
		/// GetLastTransaction returns the latest attempt's request for logging and leasing checks.
		/// The public check methods here each create a new checker, so this state covers one call.
		/// </summary>
		public abstract class MPSAccessTokenChecker
		{
			protected MPSFarmFacade facade;
			internal MPSAccessTokenChecker(string methodName, AccessToken token, MPSFarmFacade facade)
			{
				MethodName = methodName;
				AccessToken = token;
				this.facade = facade;
			}

			internal string MethodName { get; private set; }

			internal AccessToken AccessToken { get; private set; }

			internal abstract AccessTokenValidity CheckAccess(MPSService service);

			internal abstract Task<AccessTokenValidity> CheckAccessAsync(MPSService service);

			internal abstract AccessTokenValidity CatchTransactionStatusException(TransactionStatusException tse);

			internal abstract ParsedTransaction GetLastTransaction();
		}

		/// <summary>
		/// Validates the token by running an applist request as the user with the farm's client
		/// types. A reply means SUCCESS, and status errors are mapped by AccessStatusConverter.
		/// </summary>
		private class MPSAccessTokenCheck : MPSAccessTokenChecker
		{
			private ApplistTransaction defaultsTransaction;

			internal MPSAccessTokenCheck(string methodName, AccessToken token, MPSFarmFacade facade) : base(methodName, token, facade)
			{
			}

			internal override ParsedTransaction GetLastTransaction()
			{
				return defaultsTransaction;
			}

			internal override AccessTokenValidity CheckAccess(MPSService service)
			{
				defaultsTransaction = new ApplistTransaction(facade.IOConfig, AccessToken, service);
				defaultsTransaction.RequestedClientTypes.AddRange(facade.clientTypeStrings);
				defaultsTransaction.ServerType = "all";

				try
				{
					defaultsTransaction.Transact();
				}
				finally
				{
					facade.UpdateLeasingStatus(service, defaultsTransaction);
				}

				return new AccessTokenValidity(AccessTokenValidationResult.SUCCESS);
			}

			internal override async Task<AccessTokenValidity> CheckAccessAsync(MPSService service)
			{
				defaultsTransaction = new ApplistTransaction(facade.IOConfig, AccessToken, service);
				defaultsTransaction.RequestedClientTypes.AddRange(facade.clientTypeStrings);
				defaultsTransaction.ServerType = "all";

				try
				{
					await defaultsTransaction.TransactAsync();
				}
				finally
				{
					facade.UpdateLeasingStatus(service, defaultsTransaction);
				}

				return new AccessTokenValidity(AccessTokenValidationResult.SUCCESS);
			}

			/// <summary>
			/// An expired-password code also expires the token's password. A code the converter
			/// cannot map is logged and thrown as SourceIOException.
			/// </summary>
			internal override AccessTokenValidity CatchTransactionStatusException(TransactionStatusException tse)
			{
				AccessTokenValidationResult accessTokenValidationResult = AccessStatusConverter.convertToCode(tse);

				if (accessTokenValidationResult == AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
				{
					MPSFarmFacade.SetPasswordExpired(AccessToken);
				}

				if (accessTokenValidationResult == null)
				{
					WingPrivateLogger.LogConversionFailed(tse);
					throw new SourceIOException(tse);
				}

				return new AccessTokenValidity(accessTokenValidationResult);
			}
		}

		/// <summary>
		/// Prefers a separate credentials-validation request, which also yields password-expiry
		/// data. It falls back to the applist check on services without
		/// SEPARATE_CREDENTIALS_VALIDATION. NotLicensed becomes a FAILED_NOT_LICENSED result
		/// instead of an exception.
		/// </summary>
		private class MPSAccessTokenCheckWithExpiry : MPSAccessTokenCheck
		{
			private ValidateCredentialsTransaction credentialsTransaction;

			internal MPSAccessTokenCheckWithExpiry(string methodName, AccessToken token, MPSFarmFacade facade)
				: base(methodName, token, facade)
			{
			}

			internal override ParsedTransaction GetLastTransaction()
			{
				return credentialsTransaction;
			}

			/// <summary>
			/// Example: ShowPasswordExpiryWarning true with 3 days left gives
			/// SUCCESS_IN_EXPIRY_PERIOD, the warning flag and DaysUntilPasswordExpiry 3; false
			/// gives SUCCESS.
			/// </summary>
			internal static AccessTokenValidity FetchTransactionOutput(ValidateCredentialsTransaction transaction)
			{
				bool showPasswordWarning = transaction.ShowPasswordExpiryWarning;
				AccessTokenValidationResult validationResult = showPasswordWarning
																? AccessTokenValidationResult.SUCCESS_IN_EXPIRY_PERIOD
																: AccessTokenValidationResult.SUCCESS;

				AccessTokenValidity atv = new AccessTokenValidity(validationResult)
				{
					IsPasswordWarningRequired = showPasswordWarning,
					DaysUntilPasswordExpiry = transaction.DaysUntilPasswordExpiry
				};

				return atv;
			}

			internal override async Task<AccessTokenValidity> CheckAccessAsync(MPSService service)
			{
				List<MPSServiceCapabilityType> capabilities = facade.DiscoverCapabilities(service);

				if (!capabilities.Contains(MPSServiceCapabilityType.SEPARATE_CREDENTIALS_VALIDATION))
				{
					return await base.CheckAccessAsync(service);
				}

				credentialsTransaction = new ValidateCredentialsTransaction(facade.IOConfig, AccessToken, service);
				try
				{
					credentialsTransaction.Transact();

					return FetchTransactionOutput(credentialsTransaction);
				}
				catch (TransactionStatusException tse)
				{
					if (tse.isEqual("NotLicensed"))
					{
						WingPrivateLogger.LogLicenseFailedAtLogin(AccessToken.UserIdentity);
						return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
					}

					throw;
				}
				finally
				{
					facade.UpdateLeasingStatus(service, credentialsTransaction);
				}
			}

			internal override AccessTokenValidity CheckAccess(MPSService service)
			{
				List<MPSServiceCapabilityType> capabilities = facade.DiscoverCapabilities(service);

				if (!capabilities.Contains(MPSServiceCapabilityType.SEPARATE_CREDENTIALS_VALIDATION))
				{
					return base.CheckAccess(service);
				}

				credentialsTransaction = new ValidateCredentialsTransaction(facade.IOConfig, AccessToken, service);
				try
				{
					credentialsTransaction.Transact();

					return FetchTransactionOutput(credentialsTransaction);
				}
				catch (TransactionStatusException tse)
				{
					if (tse.isEqual("NotLicensed"))
					{
						WingPrivateLogger.LogLicenseFailedAtLogin(AccessToken.UserIdentity);
						return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
					}

					throw;
				}
				finally
				{
					facade.UpdateLeasingStatus(service, credentialsTransaction);
				}
			}
		}

		/// <summary>
		/// Requires both SEPARATE_CREDENTIALS_VALIDATION and USER_IDENTITY. Otherwise it throws a
		/// CapabilityNotSupported WireException, which the CheckAccessTokenImpl loop treats like
		/// any wire error: it marks the service failed and tries the next. On success the token,
		/// which must be a SIDBasedToken, receives the user SID and group SIDs. Declares its own
		/// credentialsTransaction field, separate from the private one in its base.
		/// </summary>
		private class MPSAccessTokenCheckWithAccountInfo : MPSAccessTokenCheckWithExpiry
		{
			private ValidateCredentialsTransaction credentialsTransaction;

			public MPSAccessTokenCheckWithAccountInfo(string methodName, AccessToken token, MPSFarmFacade facade)
				: base(methodName, token, facade)
			{
			}

			internal override ParsedTransaction GetLastTransaction()
			{
				return credentialsTransaction;
			}

			internal override async Task<AccessTokenValidity> CheckAccessAsync(MPSService service)
			{
				List<MPSServiceCapabilityType> capabilities = facade.DiscoverCapabilities(service);

				if (!capabilities.Contains(MPSServiceCapabilityType.SEPARATE_CREDENTIALS_VALIDATION) ||
					!capabilities.Contains(MPSServiceCapabilityType.USER_IDENTITY))
				{
					throw new WireException("CapabilityNotSupported",
											MPSServiceCapabilityType.USER_IDENTITY.ToString());
				}

				credentialsTransaction = new ValidateCredentialsTransaction(facade.IOConfig, AccessToken, service);

				try
				{
					// Asks the service to include the user identity in the validation reply.
					credentialsTransaction.DesiredInfo = "user-identity";
					credentialsTransaction.Transact();

					AccessTokenValidity tokenAccessToken = FetchTransactionOutput(credentialsTransaction);
					SIDBasedToken sidToken = (SIDBasedToken)AccessToken;
					sidToken.UserSid = credentialsTransaction.UserSID;
					sidToken.GroupSids = credentialsTransaction.UserGroupSIDs.ToArray();

					return tokenAccessToken;
				}
				catch (TransactionStatusException e)
				{
					if (e.isEqual("NotLicensed"))
					{
						WingPrivateLogger.LogLicenseFailedAtLogin(AccessToken.UserIdentity);
						return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
					}

					if (e.isEqual("UserNotFound"))
					{
						e.logException(credentialsTransaction);
					}

					throw;
				}
				finally
				{
					facade.UpdateLeasingStatus(service, credentialsTransaction);
				}
			}

			internal override AccessTokenValidity CheckAccess(MPSService service)
			{
				List<MPSServiceCapabilityType> capabilities = facade.DiscoverCapabilities(service);

				if (!capabilities.Contains(MPSServiceCapabilityType.SEPARATE_CREDENTIALS_VALIDATION) ||
					!capabilities.Contains(MPSServiceCapabilityType.USER_IDENTITY))
				{
					throw new WireException("CapabilityNotSupported",
											MPSServiceCapabilityType.USER_IDENTITY.ToString());
				}

				credentialsTransaction = new ValidateCredentialsTransaction(facade.IOConfig, AccessToken, service);

				try
				{
					credentialsTransaction.DesiredInfo = "user-identity";
					credentialsTransaction.Transact();

					AccessTokenValidity tokenAccessToken = FetchTransactionOutput(credentialsTransaction);
					SIDBasedToken sidToken = (SIDBasedToken)AccessToken;
					sidToken.UserSid = credentialsTransaction.UserSID;
					sidToken.GroupSids = credentialsTransaction.UserGroupSIDs.ToArray();

					return tokenAccessToken;
				}
				catch (TransactionStatusException e)
				{
					if (e.isEqual("NotLicensed"))
					{
						WingPrivateLogger.LogLicenseFailedAtLogin(AccessToken.UserIdentity);
						return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
					}
					if (e.isEqual("UserNotFound"))
					{
						e.logException(credentialsTransaction);
					}

					throw;
				}
			}
		}

		/// <summary>
		/// Fetches the user SID and group SIDs with a user-identity request, stores them in the
		/// token and returns SUCCESS. UserNotFound is logged and rethrown, then mapped to FAILED by
		/// CatchTransactionStatusException in the retry loop. Services without USER_IDENTITY are
		/// treated as failed through a CapabilityNotSupported WireException.
		/// </summary>
		private class FillInUserIdentityInfo : MPSAccessTokenCheck
		{
			/// <summary>
			/// Same object as the base AccessToken, kept with its SIDBasedToken type so the SIDs
			/// can be set without a cast.
			/// </summary>
			private readonly SIDBasedToken SIDtoken;

			private UserIdentityTransaction userIdentityTransaction;

			internal FillInUserIdentityInfo(string methodName, SIDBasedToken token, MPSFarmFacade facade)
				: base(methodName, token, facade)
			{
				SIDtoken = token;
			}

			internal override ParsedTransaction GetLastTransaction()
			{
				return userIdentityTransaction;
			}

			internal override AccessTokenValidity CatchTransactionStatusException(TransactionStatusException tse)
			{
				if (tse.isEqual("UserNotFound"))
				{
					return new AccessTokenValidity(AccessTokenValidationResult.FAILED);
				}

				return base.CatchTransactionStatusException(tse);
			}

			internal override async Task<AccessTokenValidity> CheckAccessAsync(MPSService service)
			{
				List<MPSServiceCapabilityType> capabilities = facade.DiscoverCapabilities(service);

				if (!capabilities.Contains(MPSServiceCapabilityType.USER_IDENTITY))
				{
					throw new WireException("CapabilityNotSupported",
											MPSServiceCapabilityType.USER_IDENTITY.ToString());
				}

				userIdentityTransaction = new UserIdentityTransaction(facade.IOConfig, AccessToken, service);

				try
				{
					userIdentityTransaction.DesiredInfo = "user-identity";
					userIdentityTransaction.Transact();

					SIDtoken.UserSid = userIdentityTransaction.UserSID;
					SIDtoken.GroupSids = userIdentityTransaction.UserGroupSIDs.ToArray();

					return new AccessTokenValidity(AccessTokenValidationResult.SUCCESS);
				}
				catch (TransactionStatusException e)
				{
					if (e.isEqual("NotLicensed"))
					{
						WingPrivateLogger.LogLicenseFailedAtLogin(AccessToken.UserIdentity);
						return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
					}
					if (e.isEqual("UserNotFound"))
					{
						e.logException(userIdentityTransaction);
					}

					throw;
				}
				finally
				{
					facade.UpdateLeasingStatus(service, userIdentityTransaction);
				}
			}

			internal override AccessTokenValidity CheckAccess(MPSService service)
			{
				List<MPSServiceCapabilityType> capabilities = facade.DiscoverCapabilities(service);

				if (!capabilities.Contains(MPSServiceCapabilityType.USER_IDENTITY))
				{
					throw new WireException("CapabilityNotSupported",
											MPSServiceCapabilityType.USER_IDENTITY.ToString());
				}

				userIdentityTransaction = new UserIdentityTransaction(facade.IOConfig, AccessToken, service);
				try
				{
					userIdentityTransaction.DesiredInfo = "user-identity";
					userIdentityTransaction.Transact();

					SIDtoken.UserSid = userIdentityTransaction.UserSID;
					SIDtoken.GroupSids = userIdentityTransaction.UserGroupSIDs.ToArray();

					return new AccessTokenValidity(AccessTokenValidationResult.SUCCESS);
				}
				catch (TransactionStatusException e)
				{
					if (e.isEqual("NotLicensed"))
					{
						WingPrivateLogger.LogLicenseFailedAtLogin(AccessToken.UserIdentity);
						return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
					}
					if (e.isEqual("UserNotFound"))
					{
						e.logException(userIdentityTransaction);
					}

					throw;
				}
				finally
				{
					facade.UpdateLeasingStatus(service, userIdentityTransaction);
				}
			}
		}

		/// <summary>
		/// Outcome of one service attempt for PerformActionOnFirstAvailableService. The value
		/// constructor means success, even for a value of false. The exception constructor means
		/// failure; by default it marks the service failed and is not a leasing failure.
		/// </summary>
		private class ServiceActionResult<TResult>
		{
			public ServiceActionResult(TResult result)
			{
				Success = true;
				Result = result;
			}

			public ServiceActionResult(Exception exception, bool failed = true, bool leasingFailure = false)
			{
				Success = false;
				Exception = exception;
				ServiceFailed = failed;
				LeasingFailure = leasingFailure;
			}

			public bool Success { get; private set; }
			public TResult Result { get; private set; }
			public Exception Exception { get; private set; }
			public bool ServiceFailed { get; private set; }
			public bool LeasingFailure { get; private set; }
		}
	}
}
