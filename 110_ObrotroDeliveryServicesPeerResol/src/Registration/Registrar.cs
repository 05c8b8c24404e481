using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.PeerResolutionService.Properties;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration
{
    /// <summary>
    /// Turns the resolver's requests into changes of the registration store; every registration
    /// lives for the refresh interval from its last register, update or refresh.
    /// </summary>
    public class Registrar
    {
        private readonly IRegistrationStore store;

        public Registrar()
        {
            store = ServiceLocation.GetInstanceOrDefault<IRegistrationStore>();
            if (store == null)
            {
                throw new ConfigurationErrorsException(Resources.RegistrationManagerNotFound);
            }
        }

        public RegisterResponseInfo AddRegistration(RegisterInfo registerInfo, TimeSpan refreshInterval)
        {
            var registrationId = Guid.NewGuid();
            store.Add(RegistrationEntry.Create(registerInfo.MeshId, registrationId, registerInfo.NodeAddress, DateTime.UtcNow + refreshInterval));
            return new RegisterResponseInfo(registrationId, refreshInterval);
        }

        /// <summary>
        /// Updates a registration; one that is not held (expired on another server) is registered again under its id.
        /// </summary>
        public RegisterResponseInfo UpdateRegistration(UpdateInfo updateInfo, TimeSpan refreshInterval)
        {
            var entry = RegistrationEntry.Create(updateInfo.MeshId, updateInfo.RegistrationId, updateInfo.NodeAddress, DateTime.UtcNow + refreshInterval);
            if (!store.Update(entry))
            {
                store.Add(entry);
            }

            return new RegisterResponseInfo(updateInfo.RegistrationId, refreshInterval);
        }

        public ResolveResponseInfo Resolve(ResolveInfo resolveInfo)
        {
            return new ResolveResponseInfo(store.Resolve(resolveInfo.MeshId, resolveInfo.MaxAddresses)
                .Select(e => e.ToPeerNodeAddress()).ToArray());
        }

        public void RemoveRegistration(UnregisterInfo unregisterInfo)
        {
            store.Remove(unregisterInfo.MeshId, unregisterInfo.RegistrationId);
        }

        public RefreshResponseInfo RefreshRegistration(RefreshInfo refreshInfo, TimeSpan refreshInterval)
        {
            var held = store.Refresh(refreshInfo.MeshId, refreshInfo.RegistrationId, DateTime.UtcNow + refreshInterval);
            return new RefreshResponseInfo(refreshInterval, held ? RefreshResult.Success : RefreshResult.RegistrationNotFound);
        }
    }
}
