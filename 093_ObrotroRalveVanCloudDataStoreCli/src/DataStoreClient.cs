/*
 * Wraps two inner clients, one for hierarchical key/value entries and one for access lists, which
 * every constructor builds together from the same service URI, control plane id, profile name or
 * credentials, and logger. The serializer property reads from the key/value client but writes into
 * both clients, so they serialize alike. Customer listing pages through the control plane's
 * customers path and keeps entries that are not symbolic links. State filtering reads each
 * customer's provisioning entry through a wildcard path and keeps the customer ids whose "state"
 * value is in, or not in, a given list, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;

// Required for default CWCCredentials specification.
using Obrotro.RalveVan.Cloud.Profiles.Cwc;


namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    using RestSharp;

    /// <summary>
    /// A simple client for the Cloud DataStore services.
    /// Provides basic access to create/delete/get arbitrary resources in the DataStore.
    /// </summary>
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        #region Constants
        private const string OptionKeyName = "option";
        private const string StageKeyName = "stage";
        private const string PercentageKeyName = "percentage";
        private const string SettingsKeyName = "settings";
        private const string CanaryKeyName = "canary";
        private const string EnabledKeyName = "Enabled";
        private const string EnabledValue = "Enabled";

        private const string DataStoreGatewayServicePath = "services/gatewayservice";
        #endregion

        private HierarchicalKeyMultiValueClient _hkmvClient;
        private AclClient _aclClient;
        private string _edition = string.Empty;

        #region Properties
        /// <summary>
        /// A <see cref="HierarchicalKeyMultiValueClient" /> that handles talking to the underlying Cloud DataStore APIs.
        /// </summary>
        public HierarchicalKeyMultiValueClient HkmvClient
        {
            get { return _hkmvClient; }
            set { _hkmvClient = value; }
        }

        public AclClient AclClient
        {
            get { return _aclClient; }
            set { _aclClient = value; }
        }
        #endregion

        #region Delegate Properties

        public Newtonsoft.Json.JsonSerializer Serializer
        {
            // The null-conditional chain yields null when the key/value client or its serializer
            // is unset; otherwise it unwraps the inner Newtonsoft serializer.
            get { return HkmvClient?.Serializer?.Inner; }
            set
            {
                // Each client gets its own wrapper around the same Newtonsoft serializer. Both
                // clients must already be set, or this setter throws a NullReferenceException.
                AclClient.Serializer = new JsonSerializer(value);
                HkmvClient.Serializer = new JsonSerializer(value);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Passes a null logger to the logger overload.
        /// </summary>
        public DataStoreClient() : this(null) { }

        public DataStoreClient(ILogInstance logger = null)
        {
            HkmvClient = new HierarchicalKeyMultiValueClient(logger);
            AclClient = new AclClient(logger);
        }

        
        /// <summary>
        /// The named argument picks the overload whose third parameter is the logger. A bare null
        /// could also match the profile-name or credentials overloads.
        /// </summary>
        public DataStoreClient(string serviceUri, string controlPlaneId) : this(serviceUri, controlPlaneId, logger: null) { }

        public DataStoreClient(string serviceUri, string controlPlaneId, ILogInstance logger = null)
        {
            HkmvClient = new HierarchicalKeyMultiValueClient(serviceUri, controlPlaneId, logger);
            AclClient = new AclClient(serviceUri, controlPlaneId, logger);
        }

        public DataStoreClient(string serviceUri, string controlPlaneId, string profileName, ILogInstance logger = null)
        {
            HkmvClient = new HierarchicalKeyMultiValueClient(serviceUri, controlPlaneId, profileName, logger);
            AclClient = new AclClient(serviceUri, controlPlaneId, profileName, logger);
        }

        public DataStoreClient(string serviceUri, string controlPlaneId, CWCCredentials credentials, ILogInstance logger = null)
        {
            HkmvClient = new HierarchicalKeyMultiValueClient(serviceUri, controlPlaneId, credentials, logger);
            AclClient = new AclClient(serviceUri, controlPlaneId, credentials, logger);
        }

        /// <summary>
        /// No control plane id is given here, so both inner clients are built from the URI and
        /// credentials alone.
        /// </summary>
        public DataStoreClient(string serviceUri, CWCCredentials credentials, ILogInstance logger = null)
        {
            HkmvClient = new HierarchicalKeyMultiValueClient(serviceUri, credentials, logger);
            AclClient = new AclClient(serviceUri, credentials, logger);
        }
        #endregion



        public string GetCustomerId()
        {
            // The customer id comes from the key/value client, not from this class.
            return HkmvClient.CustomerId;
        }


        public async Task<IList<string>> EnumerateCustomersAsync(int limit = 1000)
        {

            List<string> customers = new List<string>();
            // The control plane id is awaited first to build the path, and limit caps the number
            // of entries requested. A null result leaves hkmvs null, and an empty list is
            // returned.
            var customer = await HkmvClient.EnumerateAsync($"controlplanes/{await GetControlPlaneIdAsync()}/customers", Convert.ToInt32(limit)).ConfigureAwait(false);
            var hkmvs = customer?.ToObject<HierarchicalKeyMultiValue>();

            if (hkmvs?.Children != null)
            {
                foreach (dynamic hkmv in hkmvs.Children)
                {
                    // Entries that point elsewhere through a symbolic link are skipped, so only
                    // real customer keys are listed.
                    if (string.IsNullOrEmpty(hkmv.SymbolicLinkTarget))
                    {
                       customers.Add(hkmv.Self);
                    }
                    
                }
            }
 
            return customers;

        }

        public async Task<IList<string>> EnumerateActiveCustomersAsync(int limit = 1000)
        {
            var states = new List<string> { "Active" };
            // Delegates to the state filter with the single state "Active", matched ignoring case,
            // and symbolic links excluded.
            return await EnumerateCustomersByStateAsync(states, stateOperation.include, limit);
        }

        public async Task<IList<string>> EnumerateCustomersByStateAsync(List<string> states, stateOperation op = stateOperation.include,
            int limit = 1000, bool includeSymbolicLinks = false)
        {
            var customers = new List<string>();
            List<HierarchicalKeyMultiValue> activeCustomers =
                await GetKeyValueWildAsync($"controlplanes/{await GetControlPlaneIdAsync()}/customers/*/provisioning/ptah", 0, limit);

            if (activeCustomers != null)
            {
                foreach (HierarchicalKeyMultiValue customer in activeCustomers)
                {
                    // When includeSymbolicLinks is true, link entries are filtered by state like
                    // any other entry.
                    if (string.IsNullOrEmpty(customer.SymbolicLinkTarget) || includeSymbolicLinks)
                    {
                        object state;

                        // Null Values are treated as an empty dictionary, so an entry without a
                        // "state" key adds nothing.
                        if ((customer.Values == null ? new Dictionary<string, object>() : customer.Values.ToObject<Dictionary<string, object>>()).TryGetValue("state", out state))
                        {
                            if (op.Equals(stateOperation.exclude))
                            {
                                // The customer id is the third key segment from the end. For
                                // example, "controlplanes/cp1/customers/c42/provisioning/ptah"
                                // splits into six parts, and index 6 - 3 = 3 gives "c42".
                                if (!states.Any(x => x.Equals((string)state, StringComparison.InvariantCultureIgnoreCase)))
                                    customers.Add(customer.Key.Split('/')[customer.Key.Split('/').Length - 3]);
                            }
                            else
                            {
                                // Any operation other than include or exclude adds no customers.
                                if (op.Equals(stateOperation.include))
                                {
                                    if (states.Any(x => x.Equals((string)state, StringComparison.InvariantCultureIgnoreCase)))
                                        customers.Add(customer.Key.Split('/')[customer.Key.Split('/').Length - 3]);
                                }
                            }
                        }
                    }
                }
            }

            // Returns an empty list when the wildcard read gives null or nothing matches.
            return customers;
        }
    }
}
