namespace Obrotro.DeliveryServices.WindsorServiceLocator
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Castle.Core.Resource;
    using Castle.Windsor;
    using Castle.Windsor.Configuration;
    using Castle.Windsor.Configuration.Interpreters;
    using Microsoft.Practices.ServiceLocation;

    /// <summary>
    /// Provides Windsor container support for the CommonServiceLocator.
    /// </summary>
    public class WindsorServiceLocator : IServiceLocator
    {
        #region fields
        public static readonly string WindsorConfigurationSection = "container";

        private readonly WindsorContainer container;
        #endregion
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WindsorServiceLocator"/> class.
        /// Use the default configuration settings.
        /// </summary>
        public WindsorServiceLocator()
            : this(new XmlInterpreter(GetDefaultConfigResource()))
        {
        }

        private static IResource GetDefaultConfigResource()
        {
            try
            {
                // Reads the "container" section of the application's configuration file.
                return new ConfigResource(WindsorConfigurationSection);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(string.Format("[WindsorServiceLocator::GetDefaultConfigResource] Exception when reading config: {0}",
                    exception));
                return new StaticContentResource("<container/>");
            }
        }

        /// <summary>
        /// The text is parsed as Windsor XML configuration, like the "container" configuration
        /// section.
        /// </summary>
        public WindsorServiceLocator(string configurationContent)
            : this(new XmlInterpreter(new StaticContentResource(configurationContent)))
        {
        }

        /// <summary>
        /// Both public constructors end here; the container is built and configured once and kept
        /// for the locator's lifetime.
        /// </summary>
        private WindsorServiceLocator(IConfigurationInterpreter configurationInterpreter)
        {
            container = new WindsorContainer(configurationInterpreter);
        }
        #endregion
        #region properties
        /// <summary>
        /// Gets the Windsor container.
        /// </summary>
        public WindsorContainer Container
        {
            get
            {
                return container;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Gets the instance of the service.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object
        /// to get.</param>
        /// <returns>
        /// The instance of service.
        /// </returns>
        public object GetService(Type serviceType)
        {
            // Same as GetInstance(Type); resolution failures come from the container unchanged.
            return GetInstance(serviceType);
        }

        /// <summary>
        /// Gets the instance of the given service.
        /// </summary>
        /// <param name="serviceType">Type of object requested.</param>
        /// <returns>
        /// The requested service instance.
        /// </returns>
        public object GetInstance(Type serviceType)
        {
            return container.Resolve(serviceType);
        }

        /// <summary>
        /// Get an instance of the given <paramref name="serviceType"/> and <paramref name="key"/>.
        /// </summary>
        /// <param name="serviceType">Type of object requested.</param>
        /// <param name="key">Name the object was registered with.</param>
        /// <returns>The requested service instance.</returns>
        public object GetInstance(Type serviceType, string key)
        {
            // Windsor takes the key first, then the type; the key must match the name the
            // component was registered with.
            return container.Resolve(key, serviceType);
        }

        /// <summary>
        /// Gets all instances of the given service.
        /// </summary>
        /// <param name="serviceType">Type of object requested.</param>
        /// <returns>Sequence of service instance objects.</returns>
        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            // ResolveAll returns an array typed to the service, such as an array of the service
            // type; the cast to object[] relies on array covariance, so it only holds for
            // reference-type services.
            Array array = container.ResolveAll(serviceType);
            // With no registered components the result is an empty sequence.
            return (object[])array;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <returns>The requested service instance.</returns>
        public TService GetInstance<TService>()
        {
            return container.Resolve<TService>();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <param name="key">The key.</param>
        /// <returns>The requested service instance.</returns>
        public TService GetInstance<TService>(string key)
        {
            return container.Resolve<TService>(key);
        }

        /// <summary>
        /// Gets all instances.
        /// </summary>
        /// <typeparam name="TService">The service type.</typeparam>
        /// <returns>Sequence of service instances.</returns>
        public IEnumerable<TService> GetAllInstances<TService>()
        {
            return container.ResolveAll<TService>();
        }
        #endregion
    }
}
