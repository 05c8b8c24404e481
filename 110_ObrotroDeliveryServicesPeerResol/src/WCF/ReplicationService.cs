using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Properties;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.PeerResolutionService.WCF
{
    /// <summary>
    /// Manages replication of the registration store
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ReplicationService : IRegistrationReplication
    {
        /// <summary>
        /// Gets or sets the role.
        /// </summary>
        /// <value>The role.</value>
        private Authorizer Role { get; set; }

        /// <summary>
        /// Gets or sets the replicator.
        /// </summary>
        /// <value>The replicator.</value>
        private IRegistrationReplication Replicator { get; set; }

        /// <summary>
        /// Identify the ReplicationRole
        /// </summary>
        public const string PeerResolverReplicationRoleName = "accessReplicas";

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicationService"/> class.
        /// </summary>
        /// <param name="peerResolverSettings">The peer resolver settings.</param>
        /// <param name="registrationReplication">The registration replication.</param>
        /// <exception cref="ConfigurationErrorsException">
        ///  - or - 
        /// A configuration file could not be loaded.
        /// </exception>
        public ReplicationService(IPeerResolverSettings peerResolverSettings, IRegistrationReplication registrationReplication)
        {
            // Missing settings or a store without replication support fail construction with a
            // configuration error rather than a null reference later.
            if(peerResolverSettings == null)
            {
                PRSTracer.Tracer.WriteError("The peer resolver settings could not be located.");
                throw new ConfigurationErrorsException(Resources.PeerResolverSettingsNotFound);
            }

            if (registrationReplication == null)
            {
                PRSTracer.Tracer.WriteError("The registration replication implementation could not be located.");
                throw new ConfigurationErrorsException(Resources.RegistrationStoreDoesNotSupportReplication);
            }

            Replicator = registrationReplication;

            // Replication calls are checked against a separate role from resolver calls, so a
            // resolver client cannot push copies.
            Role = new Authorizer(peerResolverSettings.ReplicationSettings.Listener, PeerResolverReplicationRoleName);
        }

        /// <summary>
        /// Method adds the new registration to the registration store.
        /// </summary>
        /// <param name="registrationEntry"></param>
        public void Store(RegistrationEntry registrationEntry)
        {
            // Every operation demands the role before touching the store; a failed demand stops
            // the call there.
            Role.Demand();
            Replicator.Store(registrationEntry);
        }

        /// <summary>
        /// Method remove a registration from the registration store.
        /// </summary>
        public void Delete(string meshId, Guid registrationId)
        {
            Role.Demand();
            Replicator.Delete(meshId, registrationId);
        }

        /// <summary>
        /// Method refreshes a mesh registration record.
        /// </summary>
        public void Refresh(string meshId, Guid registrationId, DateTime expires)
        {
            Role.Demand();
            Replicator.Refresh(meshId, registrationId, expires);
        }

        /// <summary>
        /// Method updates a mesh registration record.
        /// </summary>
        public void Update(RegistrationEntry registrationEntry)
        {
            Role.Demand();
            Replicator.Update(registrationEntry);
        }

        /// <summary>
        /// Retrieves a key-range response representing everything in the registration store at the time of 
        /// the request
        /// </summary>
        /// <returns>The mesh id and registration id pair for each item in the registration store.</returns>
        public IList<KeyInfo> RequestKeyInfo()
        {
            Role.Demand();
            // Returns mesh and registration id pairs only; peers compare them and fetch content
            // with ContentRequest.
            return Replicator.RequestKeyInfo();
        }

        /// <summary>
        /// Retrieves the content of registration entries identified in the ID list.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns>The content for each registration entry that could be found</returns>
        public IList<ReplicationMessage> ContentRequest(IList<KeyValuePair<string, Guid>> ids)
        {
            Role.Demand();
            // Only entries that could be found are returned, so the result may be shorter than
            // ids.
            return Replicator.ContentRequest(ids);
        }
    }
}
