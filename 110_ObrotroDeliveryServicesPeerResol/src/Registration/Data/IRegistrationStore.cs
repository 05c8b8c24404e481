using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data
{
    /// <summary>
    /// Holds the mesh registrations of this server.
    /// </summary>
    public interface IRegistrationStore
    {
        void Add(RegistrationEntry entry);

        /// <returns>false when the registration is not held.</returns>
        bool Update(RegistrationEntry entry);

        /// <returns>false when the registration is not held.</returns>
        bool Refresh(string meshId, Guid registrationId, DateTime expires);

        void Remove(string meshId, Guid registrationId);

        /// <summary>
        /// The registrations of a mesh that have not expired, at most <paramref name="maxAddresses"/>.
        /// </summary>
        IList<RegistrationEntry> Resolve(string meshId, int maxAddresses);
    }
}
