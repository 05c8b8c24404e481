namespace Obrotro.DeliveryServices.DataStore.BL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Obrotro.DeliveryServices.DataStore.Client;
    using Obrotro.DeliveryServices.DataStore.Contract;
    using Obrotro.DeliveryServices.DataStore.Helpers;
    using Obrotro.DeliveryServices.Diagnostics;
    using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Responsible for obtaining the information about the data store servers in the cluster.
    /// </summary>
    public class RemoteDataStoreManager : IRemoteDataStoreManager
    {
        /// <summary>
        /// DataStore tracer
        /// </summary>
        private static readonly Tracer Tracer = DataStoreTracer.Tracer;

        /// <summary>
        /// The cluster management file parser
        /// </summary>
        private readonly IClusterManagementConfigFileParser parser;

        /// <summary>
        /// The client endpoint
        /// </summary>
        private readonly IClientEndpoint clientEndpoint;

        /// <summary>
        /// The timestamp when the file was last read
        /// </summary>
        private long lastReadTime = 0;

        /// <summary>
        /// The remote data store clients.
        /// </summary>
        private IReadOnlyDictionary<string, IRemoteDataStore> remoteDataStoreClients;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteDataStoreManager"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Throws if the client endpoint is null.</exception>
        /// <param name="clientEndpoint">The client endpoint.</param>
        /// <param name="parser">The parser.</param>
        public RemoteDataStoreManager(IClientEndpoint clientEndpoint, IClusterManagementConfigFileParser parser)
        {
            if (clientEndpoint == null)
            {
                throw new ArgumentNullException("clientEndpoint");
            }

            this.clientEndpoint = clientEndpoint;

            this.parser = parser;
            remoteDataStoreClients = new Dictionary<string, IRemoteDataStore>();
            this.Update(true);
        }

        /// <summary>
        /// Tries the get client for remote service corresponding to the service key.
        /// </summary>
        /// <param name="serviceKey">The service key.</param>
        /// <param name="remoteDataStore">The remote data store.</param>
        /// <returns>
        /// True if the client could be found, else false.
        /// </returns>
        public bool TryGetClient(byte[] serviceKey, out IRemoteDataStore remoteDataStore)
        {
            // The dictionary reference is read once so the lookup and the verbose listing see the
            // same snapshot even if Update swaps in a new one meanwhile.
            var clients = this.remoteDataStoreClients;
            // Keys are stored as Base64 text because byte arrays compare by reference in a
            // dictionary; a null key becomes the empty string and simply finds nothing.
            string base64ServiceKey = serviceKey.ToBase64();
            var found = clients.TryGetValue(base64ServiceKey, out remoteDataStore);
            if (!found && Tracer.TraceVerbose)
            {
                var builder = new StringBuilder();
                builder.AppendLine(string.Format("Unknown service '{0}', known services:", base64ServiceKey));

                foreach (var client in clients)
                {
                    builder.AppendLine(string.Format("  {0} ({1})", client.Key, client.Value));
                }

                Tracer.WriteVerbose(builder.ToString());
            }

            return found;
        }

        /// <summary>
        /// Checks the file if it is updated and refreshes in memory datastructure of the service information
        /// </summary>
        /// <param name="force">if set to <c>true</c> forces bypassing the timestamp check when reading the config file.</param>
        public void Update(bool force = false)
        {
            try
            {
                var lastWriteUtcTime = this.parser.GetLastUpdatedFileTimeUtc();
                // No timestamp means the file could not be found, so the current clients are kept
                // unchanged.
                if (!lastWriteUtcTime.HasValue)
                {
                    return;
                }

                if (!force && lastWriteUtcTime <= this.lastReadTime)
                {
                    return;
                }

                Tracer.WriteInformation("DataStore: Updating remote DataStore configuration");

                // The timestamp is recorded before parsing, so a file that fails to parse is not
                // retried until it is written again or a forced update runs.
                Interlocked.Exchange(ref this.lastReadTime, lastWriteUtcTime.Value);
                var installedClusters = this.parser.ParseClusterMembers();
                if (installedClusters != null && installedClusters.Any())
                {
                    var clients = new Dictionary<string, IRemoteDataStore>();
                    foreach (var remoteCluster in installedClusters)
                    {
                        var remoteHostname = remoteCluster.Hostname;
                        var serverName = remoteCluster.ServerName;
                        var base64ServiceKey = this.GetServiceKey(serverName).ToBase64();
                        var clientEndpoint = CreateRemoteDataStoreClient(remoteHostname);
                        // Two members whose server names differ only by case hash to the same key;
                        // the later one silently replaces the earlier.
                        clients[base64ServiceKey] = clientEndpoint;
                        Tracer.WriteInformation("DataStore: Remote Service MachineName:{0} ServiceKey:{1} RemoteService:{2}", serverName, base64ServiceKey, clientEndpoint);
                    }

                    // The new dictionary is fully built before it is published, so readers see
                    // either the old set of clients or the complete new one, never a partial mix.
                    Interlocked.Exchange(ref this.remoteDataStoreClients, clients);
                }
                else
                {
                    // An empty or missing member list keeps the previous clients rather than
                    // clearing them.
                    Tracer.WriteWarning("DataStore: Failed to find remote DataStore configuration");
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError("DataStore: Failed to read cluster management config: {0}", ex);
            }
        }

        /// <summary>
        /// Generates the service key.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <returns>A byte[] obtained by hashing the upper cased machine name</returns>
        public byte[] GetServiceKey(string machineName)
        {
            // Upper-casing first makes keys case-insensitive, so "node1" and "NODE1" yield the
            // same hash.
            return Hash.GetHashBytes(machineName.ToUpperInvariant());
        }

        /// <summary>
        /// Creates the remote data store client.
        /// </summary>
        /// <param name="hostname">The hostname.</param>
        /// <returns>The proxy object</returns>
        private RemoteDataStoreClient CreateRemoteDataStoreClient(string hostname)
        {
            var newUri = ReplaceAuthorityInUri(this.clientEndpoint.Uri, hostname);
            // The copy keeps every setting of the shared endpoint and changes only the address, so
            // the shared endpoint itself is not altered.
            var clientEndpoint = new ClientEndpointBase(this.clientEndpoint) { Uri = newUri };
            return new RemoteDataStoreClient(clientEndpoint);
        }

        /// <summary>
        /// Replaces the authority in URI.
        /// </summary>
        /// <param name="originalUri">The original URI.</param>
        /// <param name="replacementAuthority">The replacement authority.</param>
        /// <returns>New uri where authority is replaced with <paramref name="replacementAuthority"/></returns>
        private Uri ReplaceAuthorityInUri(Uri originalUri, string replacementAuthority)
        {
            var authority = originalUri.Authority;
            
            // Assume the 'localhost' string is only contained in the authority.
            var newAuthority = authority.Replace("localhost", replacementAuthority);
            // The URI is rebuilt from scheme, authority and path only, so any query string or
            // fragment in the original is dropped.
            var newUri = string.Format("{0}{1}{2}{3}", originalUri.Scheme, Uri.SchemeDelimiter, newAuthority, originalUri.AbsolutePath);
            return new Uri(newUri);
        }
    }
}
