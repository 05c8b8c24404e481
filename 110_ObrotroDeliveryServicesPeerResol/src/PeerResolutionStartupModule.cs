/*
 * Wires the peer resolution components into the host's Windsor container in three phases.
 * PreRegisterComponents registers the peer resolver settings first, because the registration-store
 * factory resolves them through ServiceLocation whenever the store is built. RegisterComponents
 * then adds the replication endpoint factory, the replicated store, the WCF resolver service named
 * "pnrs" and the replication controller. PostRegisterComponents resolves the controller and starts
 * replication. Most components are built by factory delegates, so their dependencies are looked up
 * when the component is created, not when it is registered.
 */
using System;
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Factories;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.WCF;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.PeerResolutionService
{
    /// <summary>
    /// Registers the peer resolution components with the service host container.
    /// </summary>
    public class PeerResolutionStartupModule : IStartupModule
    {
        /// <summary>
        /// Registers the components.
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            // This is the only registration that names an implementation type instead of a factory
            // delegate, so the container builds it itself.
            container.Register(
                Component.For<IReplicationEndpointFactory>()
                    .Named("clientProxyFactory")
                    .ImplementedBy<RegistrationReplicationEndpointFactory>());

            // The delegate runs when the store is first resolved, and that is when it reads
            // IPeerResolverSettings. The settings must therefore already be registered by
            // PreRegisterComponents.
            container.Register(
                Component.For<IRegistrationStore>()
                    .Named("registrationStore")
                    .UsingFactoryMethod(CreateReplicatedRegistrationStore(), false));

            // The factory returns a PeerResolverService, but the component is exposed only as
            // IWcfServiceControl.
            container.Register(
                Component.For<IWcfServiceControl>()
                    .Named("pnrs")
                    .UsingFactoryMethod(CreatePeerResolverService(), false));

            container.Register(
                Component.For<RegistrationReplicationController>()
                    .Named("Replication controller")
                    .UsingFactoryMethod(CreateRegistrationReplication(), false));
        }

        /// <summary>
        /// Registers the components needed before the main registration.
        /// </summary>
        public void PreRegisterComponents()
        {
            var container = GetWindsorContainer();

            container.Register(
                Component.For<IPeerResolverSettings>()
                    .Named("peerResolverSettings")
                    .UsingFactoryMethod(CreatePeerResolverSettings(), false));
        }

        /// <summary>
        /// Starts the replication service once all components are registered.
        /// </summary>
        public void PostRegisterComponents()
        {
            // The controller must already be registered by RegisterComponents. StartService may
            // return without opening anything when replication is off or the store does not
            // support it.
            ServiceLocation.GetInstance<RegistrationReplicationController>().StartService();
        }

        /// <summary>
        /// Factory for the replication controller.
        /// </summary>
        private static Func<RegistrationReplicationController> CreateRegistrationReplication()
        {
            return () => new RegistrationReplicationController();
        }

        /// <summary>
        /// Factory for the peer resolver settings.
        /// </summary>
        private static Func<IPeerResolverSettings> CreatePeerResolverSettings()
        {
            // Configuration is parsed each time this delegate runs, which is when the container
            // first builds the settings component.
            return () => new PeerResolverSettingsConfigurationParser().CreatePeerResolverSettings();
        }

        /// <summary>
        /// Factory for the replicated registration store.
        /// </summary>
        private static Func<IRegistrationStore> CreateReplicatedRegistrationStore()
        {
            // The store receives the settings at construction, resolved through ServiceLocation
            // rather than injected by Windsor.
            return () => new ReplicatedRegistrationStore(ServiceLocation.GetInstance<IPeerResolverSettings>());
        }

        /// <summary>
        /// Factory for the peer resolver WCF service.
        /// </summary>
        private static Func<PeerResolverService> CreatePeerResolverService()
        {
            // Unlike the other factories, this lookup runs while RegisterComponents executes, not
            // when the service is created. The lambda captures the result, so a null here stays
            // null for every service it builds.
            var serviceControlsSettings = ServiceLocation.GetInstance<ServiceControlsSettings>();

            // If the settings collection is null or no entry matches "pnrs", the service is
            // constructed with null settings.
            return () => new PeerResolverService(
                serviceControlsSettings != null
                    ? serviceControlsSettings.FirstOrDefault(PnrsServiceControlSettings())
                    : null);
        }

        /// <summary>
        /// Selects the service control settings of the peer resolver service.
        /// </summary>
        private static Func<ServiceControlSettings, bool> PnrsServiceControlSettings()
        {
            // The match ignores case, so an entry named "PNRS" or "Pnrs" is chosen, while one
            // named "pnrs2" is not.
            return serviceControlSettings =>
                serviceControlSettings.Name.Equals("pnrs", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Gets the windsor container.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
