/*
 * Hooks WING into the startup sequence. RegisterComponents adds the WING manager and the protocol
 * transition client to the Windsor container. PostRegisterComponents then reads a feature toggle
 * to switch always-on tracing on or off.
 */
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.ProtocolTransition.Client;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Configuration;
using Obrotro.DeliveryServices.ProtocolTransition.Client.Configuration;
using Obrotro.DeliveryServices.ProtocolTransition.Client.Configuration.Data;
using Obrotro.DeliveryServices.ProtocolTransition.Contract;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace Obrotro.DeliveryServices.WING
{
    /// <summary>
    /// Registers the components required by WING.
    /// </summary>
    public class WingStartupModule : IStartupModule
	{
		/// <summary>
		/// Initialization
		/// </summary>
		public void Initialize()
		{
		}

		/// <summary>
		/// Component registration
		/// </summary>
		public void RegisterComponents()
		{
			// Registration goes directly to the container behind the service locator, so that
			// locator must be set up before this runs. Both components are built by factory
			// methods, so their configuration is parsed only when they are first resolved. The
			// IProtocolTransition entry is the one AccessTokenConverter resolves during Kerberos
			// protocol transition.
			var container = GetWindsorContainer();

			//// Wing Manager Rgistration
			container.Register(
				Component
					.For<IStaticWrapperManager>()
					.Named("wingManager")
					.UsingFactoryMethod<WingManager>(() => new WingConfigurationParser("obrotro.deliveryservices/wing/wingConfigurations").CreateWingManager()));

			// Protocol Transition Client Registration
			container.Register(
				Component
					.For<IProtocolTransition>()
					.Named("protocolTransition")
					.UsingFactoryMethod<ProtocolTransitionClient>(() => new ProtocolTransitionClient((IProtocolTransitionClientSettings)new ProtocolTransitionClientSettingsParser().CreateProtocolTransitionClientSettings())));
		}

		/// <summary>
		/// Prepare component registration
		/// </summary>
		public void PreRegisterComponents()
		{
		}

		/// <summary>
		/// Extend or modify component registration after the block of calls to <see cref="RegisterComponents"/> is done
		/// </summary>
		public void PostRegisterComponents()
		{
            // Without a toggle service, AOLogEventSource.IsToggledOff keeps its current value.
            // Otherwise tracing is off exactly when the AlwaysOnTracing toggle is disabled.
            var featureToggle = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            if (featureToggle != null)
		    {
				AOLogEventSource.IsToggledOff = !featureToggle.IsEnabled("Obrotro.DeliveryServices.WingImpl.AlwaysOnTracing");
			}
		}

        private static Castle.Windsor.WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
