using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
namespace Obrotro.Authentication.UserCredentialServices
{
    /// <summary>
    /// Represents an RPC endpoint to assert identities to.
    /// </summary>
    public class FederatedAuthenticationServer : IFasIdentityAsserter
    {
        /// <summary>
        /// The role normally assigned to VDA logon data.
        /// </summary>
        public const string VdaLogonDataType = "ObneZoenticationAssertion";

        /// <summary>
        /// Read from policy on first use and then kept for the life of the process; there is no
        /// lock, so two threads may both read the registry.
        /// </summary>
        private static string _defaultRole = null;
        /// <summary>
        /// The default role to use when assigning identities.  This needs to be
        /// supported on any Federated Authentication Server.
        /// </summary>
        public static string DefaultRole
        {
            get { return _defaultRole ?? (_defaultRole = Configuration.GetDefaultRole()); }
        }

        /// <summary>
        /// These numbers must match the versions the server checks; Probe sends the
        /// ConvertCredentials one.
        /// </summary>
        public const int LogonCspVersion = 1; // Must match VersionNumber in MS IDL
        public const int ConvertCredentialsVersion = 1; // Must match VersionNumber in MS IDL
        public const int LifeCycleManagementVersion = 1; // Must match VersionNumber in MS IDL
        public const int VirtualSmartcardVersion = 1; // Must match VersionNumber in MS IDL

        private const string EndpointPrefix = @"ObrotroUserCredentialService/";
        public const string ConvertCredentialsEndpoint = EndpointPrefix + "IdentityProvider";
        public const string LogonCspEndpoint = EndpointPrefix + "LogonCsp";
        public const string VirtualSmartcardEndpoint = EndpointPrefix + "VirtualSmartcard";
        public const string LifecycleEndpoint = EndpointPrefix + "LifecycleManagement";

        /// <summary>
        /// Read once, in the static constructor, so changing the toggle needs a process restart.
        /// </summary>
        private static readonly bool IsAssertionPluginToggledOn;

        private string _address;
	    /// <summary>
	    /// Create a new FederatedAuthenticationServer
	    /// </summary>
	    protected FederatedAuthenticationServer()
	    {}

        static  FederatedAuthenticationServer()
        {
            IsAssertionPluginToggledOn = Configuration.IsAssertionPluginFeatureToggledOn();
        }

        public void PrepareIdentity(string userPrincipalName, SecurityIdentifier sid = null, string userRole = null, string securityContext = null)
        {
            PrepareIdentity(userPrincipalName, sid, userRole, securityContext, null, null);
        }

        public virtual void PrepareIdentity(string userPrincipalName, SecurityIdentifier sid, string userRole, string securityContext, string disposition, List<KeyValuePair<string, byte[]>> evidence)
        {
            string securityIdentifier = sid != null ? sid.ToString() : null;
            string actualUserRole = userRole ?? DefaultRole;

            // The version-2 contract is used only when the toggle is on and a disposition or
            // evidence was supplied. Otherwise, or when the toggle is off, disposition and
            // evidence are dropped silently.
            if (NeedsIConvertCredentials2(disposition, evidence))
            {
                using (var channelFactory = GetCredentialMapping2())
                {
                    var credentialMapping = channelFactory.CreateChannel();
                    using (new OperationContextScope(credentialMapping))
                    {
                        credentialMapping.PrepareSecurityContext2(userPrincipalName, securityIdentifier, actualUserRole, securityContext, disposition, evidence);
                   }
                }
            }
            else
            {
                using (var channelFactory = GetCredentialMapping())
                {
                    var credentialMapping = channelFactory.CreateChannel();
                    using (new OperationContextScope(credentialMapping))
                    {
                        credentialMapping.PrepareSecurityContext(userPrincipalName, securityIdentifier, actualUserRole, securityContext);
                    }
                }
            }
        }


        public string AssertIdentity(string userPrincipalName, SecurityIdentifier sid = null, string userRole = null, string securityContext = null)
        {
            return AssertIdentity(userPrincipalName, sid, userRole, securityContext, null, null);
        }

        public virtual string AssertIdentity(string userPrincipalName, SecurityIdentifier sid, string userRole, string securityContext, string disposition, List<KeyValuePair<string, byte[]>> evidence)
        {
            string securityIdentifier = sid != null ? sid.ToString() : null;
            string actualUserRole = userRole ?? DefaultRole;

            string cookie;
            if (NeedsIConvertCredentials2(disposition, evidence))
            {
                using (var channelFactory = GetCredentialMapping2())
                {
                    var credentialMapping = channelFactory.CreateChannel();
                    using (new OperationContextScope(credentialMapping))
                    {
                        cookie = credentialMapping.CreateCookie2(userPrincipalName, securityIdentifier, actualUserRole, securityContext, disposition, evidence);
                    }
                }
            }
            else
            {
                using (var channelFactory = GetCredentialMapping())
                {
                    var credentialMapping = channelFactory.CreateChannel();
                    using (new OperationContextScope(credentialMapping))
                    {
                        cookie = credentialMapping.CreateCookie(userPrincipalName, securityIdentifier, actualUserRole, securityContext);
                    }
                }
            }

            // One letter prefixed to the cookie records which server issued it: index 0 gives 'A',
            // index 1 gives 'B'. An index of 26 or higher runs past 'Z' into other characters.
            return string.Format("{0}{1}", (char)('A' + (char)Index), cookie);
        }

        private bool NeedsIConvertCredentials2(string disposition, List<KeyValuePair<string, byte[]>> evidence)
        {
            return IsAssertionPluginToggledOn &&
                   (!String.IsNullOrEmpty(disposition) || (evidence != null));
        }

        public virtual string Address
        {
            get
            {
                return _address;
            }

            protected set
            {
                if( !ValidateAddress(value) )
                {
                    throw new ArgumentException("The supplied address is not a valid hostname");
                }

                _address = value;
            }
        }

        public virtual int Index
        {
            get;
            protected set;
        }

        public NetworkCredential Credentials
        {
            get;
            set;
        }

        public const int UnconfiguredFasServerIndex = -1;

        /// <summary>
        /// Throws through Configuration.Load when no addresses are configured; an address that
        /// fails validation makes the Address setter throw.
        /// </summary>
        public static IList<FederatedAuthenticationServer> List()
        {
            var serverList = new List<FederatedAuthenticationServer>();
            foreach (var server in Configuration.Load().GetUserCredentialServiceAddresses())
            {
                serverList.Add(new FederatedAuthenticationServer
                               {
                                   Address = server.Value,
                                   Index = server.Key
                               });
            }
            return serverList;
        }

        // Timeout in the number of milliseconds to wait for a server to respond before timing out
        private int TimeoutMillis = 5000;
        /// <summary>
        /// Pick a server.  Uniformly random between servers which are responsive, weighted on configured preferences
        /// </summary>
        /// <returns>An available server, or fault if none are available</returns>
        public static FederatedAuthenticationServer Pick(string upn = null)
        {
            // Start by getting a complete list
            var servers = List();

            // Each attempt hashes the UPN together with an attempt counter, so that the choice of server
            // is spread across the responsive servers.
            if (upn == null)
                upn = "Random " + new Random().NextDouble();

            // Lower-casing makes the pick independent of case, so a given UPN goes to the same
            // server order on every call.
            upn = upn.ToLowerInvariant();
            using (var sha = new SHA512CryptoServiceProvider())
            {
                var shaRun = 0;
                while (servers.Count > 0)
                {
                    // Each retry hashes "upn_N" with a new N, so the candidate after a failure is
                    // spread out and not fixed to one next server.
                    var computedHash = sha.ComputeHash(Encoding.Unicode.GetBytes(upn + "_" + shaRun++));
                    // The first hash byte (0–255) is scaled to the number of servers left. For
                    // example, with 3 servers, a byte of 200 gives floor(200*3/256) = 2, so the
                    // index is always below the count.
                    var index = (int)Math.Floor((computedHash[0] & 0xff) * (double)servers.Count / 256);
                    var server = servers.ToArray()[index];
                    int load;
                    // A server that answers but reports a load of 100 or more is skipped just like
                    // one that does not answer.
                    if (server.Probe(out load) && load < 100)
                    {
                        return server;
                    }
                    // A server is removed after failing, so each one is probed at most once; the
                    // loop ends after no more than the number of configured servers.
                    servers.RemoveAt(index);
                }

            }
            // Lose.
            var fault = new FederatedAuthenticationServerFault
            {
                Reason = (int)FederatedAuthenticationServerFault.ReasonCode.NetworkError,
                Details = "Could not contact any Federated Authentication Servers"
            };
            throw new FaultException<FederatedAuthenticationServerFault>(fault, new FaultReason(fault.Details), new FaultCode(fault.Reason.ToString()));
        }

        /// <summary>
        /// Finds the configured server with the given address.
        /// </summary>
        /// <returns>The matching server, or null if none is configured with that address</returns>
        public static FederatedAuthenticationServer Get(string address)
        {
            foreach (var server in List())
            {
                // Addresses are compared case-insensitively; Get builds the whole server list
                // again on every call.
                if (server.Address.Equals(address, StringComparison.InvariantCultureIgnoreCase))
                {
                    return server;
                }
            }
            return null;
        }

	    /// <summary>
	    /// Creates a remote object instance.
	    /// </summary>
	    /// <remarks>
	    /// You explicitly asked for this remote object instance. When you're done you can clean it up in a few ways (not an exhaustive list):
	    /// automatically - with a using statement.
	    /// manually - by calling Close() or Dispose()
	    ///
	    /// What you shouldn't do:
	    /// Give this to another person/process/thing to use.  If you do you'll need to give them a mechanism to determine when it is no 
	    /// longer needed and clean it up but still leave your code functional (if someone else closes it you need a new object which is 
	    /// different to a call to Dispose.)
	    /// </remarks>
	    public ChannelFactory<ILogonCsp> GetLogonCsp()
	    {
	        return SecureConnection.GetChannelConnection<ILogonCsp>(GetServiceRootUri(), LogonCspEndpoint, credentials: null);
	    }

        public ChannelFactory<IConvertCredentials> GetCredentialMapping()
        {
            return SecureConnection.GetChannelConnection<IConvertCredentials>(GetServiceRootUri(), ConvertCredentialsEndpoint, credentials: null);
        }

        public ChannelFactory<IConvertCredentials2> GetCredentialMapping2()
        {
            return SecureConnection.GetChannelConnection<IConvertCredentials2>(GetServiceRootUri(), ConvertCredentialsEndpoint, credentials: null);
        }

        public ChannelFactory<IVirtualSmartcard> GetVirtualSmartcard()
        {
            return SecureConnection.GetChannelConnection<IVirtualSmartcard>(GetServiceRootUri(), VirtualSmartcardEndpoint, credentials: null);
        }
        /// <summary>
        /// Gets a value indicating whether this FAS is alive and running or not.
        /// Also now checks if a server is 'usable' and within its usage 'target', hence the parameter.
        /// Return values are currently 
        /// 0-99:  The server is alive and within its 'usage target' percentage
        /// 100:  The server is alive but at or over its usage target
        /// [Not Reachable]:  The Server is not responsive at all.
        /// </summary>
        public virtual bool Probe(out int loadPercent)
        {
            // If the probe times out or fails, load stays at 100, so the server also looks full.
            var load = 100;
            try
            {
                // Effectively ignore any network errors.

                // Do an async start, and if it's not done within the timeout then give up
                bool returnValue = Task.Factory.StartNew(() =>
                {
                    // This runs on a pool thread. On timeout, Wait returns false and the task is
                    // left running, so its late write to load is not seen.
                    var credentialMapping = GetCredentialMapping();
                    try
                    {
                        var channelProxy = credentialMapping.CreateChannel();
                        using (new OperationContextScope(channelProxy))
                        {
                            // The version call comes first so that a server with a different
                            // version faults before its load is read.
                            channelProxy.GetConvertCredentialsVersionNumber(ConvertCredentialsVersion);
                            load = channelProxy.GetLoadPercent();
                        }
                    }
                    finally
                    {
                        try
                        {
                            credentialMapping.Close();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }).Wait(this.TimeoutMillis);

                // When Wait ends because the task faulted, it throws an AggregateException, which
                // lands in the catch below and returns false.
                loadPercent = load;
                return returnValue;

            }
            catch (Exception)
            {
                loadPercent = load;
                return false;
            }
        }

        public override string ToString()
        {
            return "UserCredentialService " + "[" + "Address: " + Address + "]" + "[" + "Index: " + Index + "]";
        }
        
        protected Uri GetServiceRootUri()
        {
            return SecureConnection.BuildServiceRootUri(Address);
        }

        /// <summary>
        /// Validate the address string to see if it's valid for the class.
        /// </summary>
        private static bool ValidateAddress(string address)
        {
            // Anything that builds a root URI as a suitable value should validate - this isn't sufficiently exhaustive to protect
            // against badly formed strings like {Address = "/"}
            try
            {
               SecureConnection.BuildServiceRootUri(address);
               return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
