using System;
using System.Configuration;
using System.Diagnostics;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Configuration.Properties;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public static class ObjectFactory
    {
        /// <summary>
        /// Given a factory type name, create method tries to instantiate thefactory type using 
        /// <paramref name="factoryType"/>.
        /// It then uses activator to instantiate the factory and call it's Create method.
        /// </summary>
        /// <param name="factoryType">
        /// eg: "Obrotro.Authentication.kConfiguredObjectFactory.PasstthroughTokenFactory, Obrotro.Authentication.kConfiguredObjectFactory, Version=1.0.999.0, Culture=neutral, PublicKeyToken=null"
        /// or just "GlobalAppConfig.LicTokenFactory"
        /// </param>
        /// <returns>
        /// Upon success, the instance of type specified in "factoryType" to call the Create method. Else, returns null.
        /// </returns>
        public static object CreateObjectFromFactory(string factoryType)
        {
            return CreateObjectFromFactory(factoryType, null);
        }

        /// <summary>
        /// Given factoryType type name and a config element, create method tries to instantiate thefactory type using 
        /// <paramref name="factoryType"/>.
        /// It then uses activator to instantiate the factory and call it's Create method with the <paramref name="config"/>.
        /// </summary>
        /// <param name="factoryType">
        /// eg: "Obrotro.Authentication.kConfiguredObjectFactory.PasstthroughTokenFactory, Obrotro.Authentication.kConfiguredObjectFactory, Version=1.0.999.0, Culture=neutral, PublicKeyToken=null"
        /// or just "GlobalAppConfig.LicTokenFactory"
        /// </param>
        /// <param name="config">
        /// The configSection element to create the authentication method object from
        /// </param>
        /// <returns>
        /// Upon success, the instance of the element returned by the factory. Else, returns null.
        /// </returns>
        public static object CreateObjectFromFactory(string factoryType, ConfigurationElement config)
        {
            // A null or empty type name is rejected before any type loading is tried.
            if (string.IsNullOrEmpty(factoryType))
            {
                throw new ArgumentOutOfRangeException("factoryType");
            }

            var factory = CreateObjectFactory(factoryType);
            // The config may be null, as in the one-argument overload, and the factory has to
            // handle that.
            return factory.CreateObject(config);
        }

        public static object CreateObjectFromFactory(string factoryType, ConfigurationElement configElement, string property)
        {
            // If the property is missing, the element is null and the factory receives null
            // instead of an error being thrown.
            var element = ConfigurationUtil.GetElement<ConfigurationElement>(configElement, property);
            return CreateObjectFromFactory(factoryType, element);
        }

        /// <summary>
        /// Unlike the overload above, every failure here throws ConfigurationErrorsException: a
        /// missing property, a property that is not a collection, or a missing index.
        /// </summary>
        public static object CreateObjectFromFactory(string factoryType, ConfigurationElement configElement, string property, string index)
        {
            if (property == null) throw new ArgumentNullException("property");
            if (index == null) throw new ArgumentNullException("index");

            var propertyInformation = configElement.ElementInformation.Properties[property];
            if (propertyInformation == null)
            {
                Trace.TraceError("{0} property is not present in element type: {1}", property, configElement.ElementInformation.Type);
                throw new ConfigurationErrorsException(string.Format(Resources.PropertyNotInElementFormat, property, configElement.ElementInformation.Type));
            }
            var collection = propertyInformation.Value as ConfigurationElementCollection;
            if (collection == null)
            {
                Trace.TraceError("{0} is not a ConfigurationElementCollection", property);
                throw new ConfigurationErrorsException(string.Format(Resources.PropertyNotConfigurationElementCollectionFormat, property));
            }
            var element = ConfigurationUtil.GetElementFromCollection(collection, index);
            if (element == null)
            {
                Trace.TraceError("{0}: {1}[{2}] could not be found.", configElement.ElementInformation.Type, property, index);
                throw new ConfigurationErrorsException(string.Format(Resources.PropertyIndexNotFoundFormat, configElement.ElementInformation.Type, property, index));
            }
            return CreateObjectFromFactory(factoryType, element);
        }

        public static object CreateObjectOfType(string typeDef)
        {
            // Needs a public parameterless constructor on the named type.
            return Activator.CreateInstance(CreateType(typeDef));
        }

        public static object CreateServiceObject(string serviceTypeDef, string serviceName)
        {
            var serviceType = CreateType(serviceTypeDef);
            // An empty service name gets the default registration. Any other name gets the named
            // one.
            if (!String.IsNullOrEmpty(serviceName))
            {
                return ServiceLocation.GetInstance(serviceType, serviceName);

            }
            return ServiceLocation.GetInstance(serviceType);
        }

        private static Type CreateType(string typeDef)
        {
            Type type = null;
            if (!string.IsNullOrEmpty(typeDef))
            {
                try
                {
                    // Type.GetType returns null for an unknown name, so both that null and a
                    // TypeLoadException end in the ConfigurationErrorsException below.
                    type = Type.GetType(typeDef);
                }
                catch (TypeLoadException ex)
                {
                    Trace.TraceError("Error loading type '{0}' : {1}", typeDef, ex);
                }
            }

            if (type == null)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.TypeNotFound, typeDef));
            }
            return type;
        }

        /// <summary>
        /// It takes the given fully-qualified type as is and tries to instantiate it assuming that
        /// it is a valid ConfigurationObjectFactory else logs an error and throws an exception.
        /// </summary>
        /// <param name="factoryType">
        /// eg: Obrotro.Authentication.ConfiguredObjectFactory.PasstthroughTokenFactory,Obrotro.Authentication.ConfiguredObjectFactory, Version=1.0.999.0, Culture=neutral, PublicKeyToken=null
        /// or just GlobalAppConfig.LicTokenFactory
        /// </param>
        /// <returns>
        /// Instance of the type <paramref name="factoryType"/>
        /// </returns>
        private static IConfiguredObjectFactory CreateObjectFactory(string factoryType)
        {
            // The object is created before the interface check, so its constructor runs even when
            // it is then rejected.
            var objectFactory = CreateObjectOfType(factoryType);
            var configuredObjectFactory = objectFactory as IConfiguredObjectFactory;
            if (configuredObjectFactory == null)
            {
                Trace.TraceError("{0} does not implement IConfiguredObjectFactory", factoryType);
                throw new ConfigurationErrorsException(string.Format(Resources.NotConfiguredObjectFactoryFormat, factoryType));
            }
            return configuredObjectFactory;
        }
    }
}
