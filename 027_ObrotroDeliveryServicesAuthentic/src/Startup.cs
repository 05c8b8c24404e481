namespace Obrotro.DeliveryServices.Authentication.XmlServiceAuthenticator
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.Mvc.PeriodicTasks;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    using Component = Castle.MicroKernel.Registration.Component;

    using com.obrotro.wing.core;

    /// <summary>
    /// This module initializes authenticators from configuration and constructs their components.
    /// </summary>
    public class Startup : IStartupModule
    {
        /// <summary>
        /// Name of the XML Service Authenticator instance in the service locator.
        /// </summary>
        [Localizable(false)]
        public static readonly string XmlServiceAuthenticatorName = "xmlServiceAuthenticator";

        /// <summary>
        /// Name of the Farm Health Checker instance in the service locator.
        /// </summary>
        [Localizable(false)]
        public static readonly string FarmHealthChecker = "xmlAuthFarmHealthChecker";

        /// <summary>
        /// Initialize module.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Register components in Windsor implementations.
        /// </summary>
        public void RegisterComponents()
        {
            // Both factories run only when their component is resolved, not during registration.
            var container = GetWindsorContainer();

            container.Register(
                Component.For<IExplicitAuthenticator>()
                    .Named(XmlServiceAuthenticatorName)
                    .UsingFactoryMethod(() => new XmlServiceAuthenticator(), false));

            // The health checker's factory looks up the authenticator by
            // XmlServiceAuthenticatorName, so the two registrations must keep the same name. The
            // farm list is taken once, when the checker is created.
            container.Register(
                Component.For<IPeriodicTask>()
                    .Named(FarmHealthChecker)
                    .UsingFactoryMethod(() => new Obrotro.DeliveryServices.WING.FarmHealthChecker(GetHealthCheckSources()), false));
        }

        /// <summary>
        /// A method that can be called before any other module's RegisterComponents has been called. 
        /// Used for functionality like registering code performance counters that have to be registered before all other calls to register components.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// Performs other actions that must only be run once all other modules have run their register components
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Gets the WindsorContainer from the service locator.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }

        /// <summary>
        /// Gets health check sources.
        /// </summary>
        private static IEnumerable<IMpsSource> GetHealthCheckSources()
        {
            // Any exception, including configuration errors raised while constructing the
            // authenticator, is logged as a warning. An empty source list is then returned, so
            // startup continues without health checks.
            try
            {
                var authenticator = ServiceLocation.GetInstanceOrDefault<IExplicitAuthenticator>(XmlServiceAuthenticatorName) as XmlServiceAuthenticator;
                // If another IExplicitAuthenticator is registered under this name, the cast yields
                // null and no farms are checked.
                if (authenticator != null)
                {
                    // ToArray makes the logged count match the returned set and enumerates the
                    // farms only once.
                    var sources = authenticator.Farms.OfType<IMpsSource>().ToArray();
                    TraceHelper.Tracer.WriteVerbose("Farm Health Checker: checking {0} farms", sources.Length);

                    return sources;
                }

                TraceHelper.Tracer.WriteVerbose("Farm Health Checker: no farms to check");
                return Enumerable.Empty<IMpsSource>();
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteWarning("Farm Health Checker failed to start due to configuration errors, the health checks will not be run: {0}", (object)e);

                return Enumerable.Empty<IMpsSource>();
            }
        }
    }
}
