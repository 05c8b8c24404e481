using RestSharp;
using System;
using Newtonsoft.Json;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using Microsoft.Win32;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    /// <summary>
    ///  Provides a client base for accessing the DataStore Rest API
    /// </summary>
    public abstract class DataStoreClientBase
    {
        protected readonly RestClient DataStoreClient;
        private const string ConfigKey = @"Software\Obrotro\Config";
        public readonly ILogInstance Logger;

        /// <summary>
        /// The getter returns null until the RestClient exists; the setter throws if called before
        /// that.
        /// </summary>
        internal JsonSerializer Serializer
        {
            get { return DataStoreClient?.Serializer; }
            set { DataStoreClient.Serializer = value; }
        }

        /// <summary>
        ///     Creates a new DataStoreClientBase.
        /// </summary>
        protected DataStoreClientBase(ILogInstance logger = null) : this(null, controlPlaneId: null, logger: logger)
        {
        }

        /// <summary>
        ///     Creates a new DataStoreClientBase.
        /// </summary>
        /// <param name="serviceUri">The DataStore Service Uri</param>
        /// <param name="controlPlaneId">The Control Plane Id used in Data Store URLs</param>
        protected DataStoreClientBase(string serviceUri, string controlPlaneId, ILogInstance logger = null) : this(serviceUri, controlPlaneId, profileName: null, logger: logger)
        {
        }

        /// <summary>
        /// Default lease time passed to RestClient; the registry value
        /// ConnectionLeaseTimeoutSeconds can replace it before the client is built.
        /// </summary>
        private int ConnectionLeaseTimeoutSeconds = 15;

        /// <summary>
        ///     Creates a new DataStoreClientBase from specified overrides.
        /// </summary>
        /// <param name="serviceUri">The DataStore Service Uri. If null, is obtained from environment config registry</param>
        /// <param name="controlPlaneId">The Control Plane Id used in Datastore URLs. If null, is obtained from environment config registry </param>
        /// <param name="profileName">A cwc host name profile (or null to load from registry only).</param>
        protected DataStoreClientBase(string serviceUri, string controlPlaneId, string profileName, ILogInstance logger = null)
        {
            ServiceUri = serviceUri;
            ControlPlaneId = controlPlaneId;
            Logger = logger;

            // With a profile, its CustomerId is used and the registry may only change the lease
            // timeout; without one, every missing value must come from the registry.
            if (!string.IsNullOrEmpty(profileName))
            {
                Credentials = CWCProfileManager.Instance.GetProfile(profileName);
                // A profile name that resolves to nothing fails here rather than later with null
                // credentials.
                if (Credentials == null)
                {
                    string msg = string.Format(@"DataStoreClient.DataStoreClientBase: Failed to load profile [{0}].", profileName);
                    Logger?.TraceErr(msg);
                    throw new ArgumentException(msg);
                }
                CustomerId = Credentials.CustomerId;

                // profile specified: allow overrides for ServiceUri, ControlPlaneId
                GetSiteAndServiceKeyParametersFromRegistry(true);
            }
            else
            {
                Credentials = new CWCCredentials();

                // no profile: credentials for customer, service must be fetched from registry
                GetSiteAndServiceKeyParametersFromRegistry(false);

            }

            // Built last because the registry step may still change ServiceUri, ControlPlaneId,
            // CustomerId and the lease timeout. Serializer is read while DataStoreClient is still
            // null, so it passes null.
            DataStoreClient = new RestClient(ServiceUri,
                                             ControlPlaneId,
                                             CustomerId,
                                             null,
                                             null,
                                             null,
                                             Credentials,
                                             logger,
                                             Serializer,
                                             ConnectionLeaseTimeoutSeconds);
        }

        /// <summary>
        ///     Creates a new DataStoreClientBase.
        /// </summary>
        /// <param name="serviceUri">The DataStore Service Uri</param>
        /// <param name="credentials">Credentials to use for the connection.</param>
        protected DataStoreClientBase(string serviceUri, CWCCredentials credentials, ILogInstance logger = null) : this(serviceUri, null, credentials, logger)
        {}

        /// <summary>
        ///     Creates a new DataStoreClientBase.
        /// </summary>
        /// <param name="serviceUri">The DataStore Service Uri</param>
        /// <param name="controlPlaneId">The Control Plane Id used in Data Store URLs</param>
        /// <param name="credentials">Credentials to use for the connection.</param>
        protected DataStoreClientBase(string serviceUri, string controlPlaneId, CWCCredentials credentials, ILogInstance logger = null) : this(serviceUri, controlPlaneId, credentials, logger, false)
        { }

        /// <summary>
        /// Defaults to reading from the registry, but the only public entry passes false, so
        /// explicit credentials always take that path.
        /// </summary>
        private DataStoreClientBase(string serviceUri, string controlPlaneId, CWCCredentials credentials, ILogInstance logger, bool getParamsFromRegistry = true)
        {
            ServiceUri = serviceUri;
            ControlPlaneId = controlPlaneId;
            Credentials = credentials;
            Logger = logger;

            if (getParamsFromRegistry)
            {
                // no profile: credentials for customer, service must be fetched from registry
                GetSiteAndServiceKeyParametersFromRegistry(false);
            }
            else
            {
                // Credentials must be non-null on this path or this throws NullReferenceException.
                CustomerId = Credentials.CustomerId;

                // allow overrides for ServiceUri, ControlPlane
                GetSiteAndServiceKeyParametersFromRegistry(true);
            }

            DataStoreClient = new RestClient(ServiceUri,
                                             ControlPlaneId,
                                             CustomerId,
                                             null,
                                             null,
                                             null,
                                             Credentials,
                                             logger,
                                             Serializer,
                                             ConnectionLeaseTimeoutSeconds);
        }

        /// <summary>
        /// Gets the credentials the client uses for authentication (See: CWCCredentials).
        /// </summary>
        public CWCCredentials Credentials { get; }

        public string ServiceUri { get; private set; }

        public string ControlPlaneId { get; private set; }

        public string CustomerId { get; private set; }

        #region Private Functions

        private void GetSiteAndServiceKeyParametersFromRegistry(bool OverridesOnly)
        {
            using (RegistryKey config = Registry.LocalMachine.OpenSubKey(ConfigKey, false))
            {
                try
                {
                    // A missing key is fatal only when values still have to come from it;
                    // caller-supplied ServiceUri, ControlPlaneId, ServiceKey and ServiceName are
                    // enough to return without it.
                    if (config == null)
                    {
                        if (!OverridesOnly)
                        {
                            if ((ServiceUri == null) || (ControlPlaneId == null) || (Credentials != null && (Credentials.ServiceKey == null || Credentials.ServiceName == null)))
                            {
                                throw new ArgumentException($"Failed to load service key parameters because registry location [{ConfigKey}] could not be opened.");
                            }
                        }
                        return;
                    }

                    // We need to work out how to distribute this key.
                    // For now we want to allow a registry value to be used to allow us to query this in a dev environment.
                    object connLease = config.GetValue(@"ConnectionLeaseTimeoutSeconds");
                    if (connLease != null)
                    {
                        // The cast throws unless the value is stored as a DWORD; the catch below
                        // turns that into an ArgumentException.
                        this.ConnectionLeaseTimeoutSeconds = (int)connLease;
                        Logger?.TraceErr($"Setting ConnectionLeaseTimeoutSeconds to {this.ConnectionLeaseTimeoutSeconds} seconds");
                    }

                    // Beyond this point a profile or explicit credentials win, so nothing else is
                    // read from the registry.
                    if (OverridesOnly) return;

                    // Values given to the constructor take precedence; registry values are
                    // lower-cased before use.
                    ServiceUri = ServiceUri ?? ((string)config.GetValue(@"DatastoreUri", null))?.ToLower();
                    ControlPlaneId = ControlPlaneId ?? ((string)config.GetValue(@"DatastoreControlPlaneId", null))?.ToLower();
                    // The tenant comes from the credentials first, so Credentials must be non-null
                    // here or this throws.
                    CustomerId = Credentials.CustomerId ?? ((string)config.GetValue(@"TenantId", null))?.ToLower();

                    if (string.IsNullOrEmpty(ServiceUri))
                    {
                        var msg = $"DatastoreUri not specified or found at registry location [{ConfigKey}].";
                        Logger?.TraceErr(msg);
                        throw new ArgumentException(msg);
                    }
                    if (string.IsNullOrEmpty(ControlPlaneId))
                    {
                        var msg = $"DatastoreControlPlaneId not specified or found at registry location [{ConfigKey}].";
                        Logger?.TraceErr(msg);
                        throw new ArgumentException(msg);
                    }
                    // Missing ServiceName and InstanceId default to an empty string, so a missing
                    // ServiceName reaches the empty check below rather than staying null.
                    Credentials.ServiceKey = Credentials.ServiceKey ?? (string)config.GetValue(@"PrivateKey");
                    Credentials.ServiceName = Credentials.ServiceName ?? (string)config.GetValue("ServiceName", string.Empty);
                    Credentials.InstanceId = Credentials.InstanceId ?? ((string)config.GetValue("InstanceId", string.Empty));

                    if (string.IsNullOrEmpty(Credentials.ServiceKey))
                    {
                        throw new ArgumentException($"ServiceKey not specified and PrivateKey not found at registry location [{ConfigKey}].");
                    }
                    if (string.IsNullOrEmpty(Credentials.ServiceName))
                    {
                        throw new ArgumentException($"ServiceName not specified or found at registry location [{ConfigKey}].");
                    }
                }
                catch (ArgumentException ae)
                {
                    string msg = @"DataStoreClient.GetServiceKeyParametersFromRegistry: " + ae.Message;
                    Logger?.TraceErr(msg);
                    // Rethrow keeps the original stack trace; only the log line gets the method
                    // prefix.
                    throw;
                }
                catch (Exception e)
                {
                    throw new ArgumentException(e.Message);
                }
            }
        }

        private string GetControlPlaneId()
        {
            string controlPlaneId = null;
            dynamic result = DataStoreClient.DoHttpCall<dynamic>(Method.GET, @"/api/health", null, null, null, null, DataFormat.Json).Result;
            if (result != null)
            {
                string deploymentId = result["DeploymentId"].ToString();
                // Takes the third dash-separated segment, so "a-b-c-d" gives "c". Fewer than three
                // segments throws IndexOutOfRangeException.
                controlPlaneId = (deploymentId?.Split('-'))[2];
            }

            return controlPlaneId;
        }

        #endregion
    }
}
