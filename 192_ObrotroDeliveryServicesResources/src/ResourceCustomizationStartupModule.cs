namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    using com.obrotro.wing.core;

    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    /// <summary>
    /// Used to initiate aspects of the customizations
    /// </summary>
    public class ResourceCustomizationStartupModule : IStartupModule
    {
        /// <summary>
        /// The name to register due to Windsor host requirements for resources
        /// </summary>
        public static readonly string CustomizationsManager = "customizationsManager";
        
        /// <summary>
        /// The label used to register to Windsor for ICA Routing Customizations
        /// </summary>
        public static readonly string IcaRoutingCustomizer = "icaRoutingCustomizer";

        /// <summary>
        /// The label to use to access full farm sets setting in the windsor container to get farm sets context
        /// </summary>
        public static readonly string FullFarmSetsContext = "fullfarmsSetsContext";

        /// <summary>
        /// Initializes all Resources Customization features
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Registers the all of the components used by Resources Customization.
        /// </summary>
        public void RegisterComponents()
        {
            // The static locator must already be initialized when RegisterComponents runs.
            WindsorContainer container = GetWindsorContainer();

            // The factory runs at first resolution, not here, so the FullFarmSetsContext component
            // only needs to be registered by then. Under Windsor's default singleton lifestyle,
            // the manager and the context it captures are built once.
            container.Register(
                Component.For<CustomizationsManager>().Named(CustomizationsManager)
                    .UsingFactoryMethod(() => new CustomizationsManager(
                        ServiceLocation.GetInstance<FarmSetsContext>(FullFarmSetsContext))));

            // The manager is resolved by type through the service locator, so the routing
            // customizer comes from the manager registered above. Windsor refuses a null from a
            // factory, so without an HDX routing add-in the null customizer stands in.
            container.Register(
                Component.For<IICARoutingCustomizer>().Named(IcaRoutingCustomizer)
                .UsingFactoryMethod(() => ServiceLocation.GetInstance<CustomizationsManager>().GetICARoutingCustomizer() ?? new NullICARoutingCustomizer()));
        }

        /// <summary>
        /// Initializes all Resources Customization Components that must be initialized before components get back from container.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// Initializes all Resources Customization Components that must be initialized after components get back from container.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Helper method to simplify access to initialized Windsor container.
        /// </summary>
        /// <returns>Initialized Windsor container</returns>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
