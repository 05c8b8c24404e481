/*
 * Forms the root item of a drive. On construction it reads the opened configuration and keeps up
 * to two child wrappers: DeliveryServices for the delivery services section group, and
 * ConnectionStrings for the connection strings section when the file declares it. GetObject walks
 * a path from this root through each wrapper's GetChildObject, matching names without case, and
 * ServiceDriveInfo routes every provider lookup through it. The root has no properties and rejects
 * every edit with NotSupportedException. Only Save acts, and only when at least one section was
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model
{
    public class FeatureConfiguration : IItemWrapper
    {
        /// <summary>
        /// Child names shown on the drive, each paired with the configuration section or group name
        /// it wraps.
        /// </summary>
        private const string DeliveryServicesConfigurationChildName = "DeliveryServices";
        private const string DeliveryServicesSectionGroupName = "obrotro.deliveryservices";

        private const string ConnectionStringsConfigurationChildName = "ConnectionStrings";
        private const string ConnectionStringsSectionName = "connectionStrings";
        
        private readonly IConfiguration configuration;

        /// <summary>
        /// Set once either section is wrapped, and Save refuses to write when neither was.
        /// </summary>
        private bool saveableConfigurationsLoaded;
        /// <summary>
        /// Children in load order, filled only by LoadConfigurations during construction.
        /// </summary>
        private readonly List<IItemWrapper> configurations = new List<IItemWrapper>();

        public FeatureConfiguration(IConfiguration config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            configuration = config;
            LoadConfigurations();
        }

        public string Name
        {
            // A single backslash, the name of the drive root.
            get { return "\\"; }
        }

        public virtual void Save()
        {
            if (saveableConfigurationsLoaded)
            {
                configuration.Save();
            }
            else
            {
                throw new NotSupportedException("Nothing to save.");
            }
        }

        private void LoadConfigurations()
        {
            ConfigurationSectionGroup deliverySvcSectionGroup = configuration.GetSectionGroup(DeliveryServicesSectionGroupName);
            if (deliverySvcSectionGroup != null)
            {
                configurations.Add(new ConfigurationSectionGroupWrapper(deliverySvcSectionGroup,
                    DeliveryServicesConfigurationChildName));
                saveableConfigurationsLoaded = true;
            }

            ConfigurationSection connSection = configuration.GetSection(ConnectionStringsSectionName);
            // IsPresent requires the section to be declared in the opened file itself, so a
            // section only inherited from a parent configuration is skipped.
            if (connSection != null && connSection.ElementInformation.IsPresent)
            {
                configurations.Add(new ConfigurationSectionWrapper(connSection, ConnectionStringsConfigurationChildName));
                saveableConfigurationsLoaded = true;
            }
        }

        /// <summary>
        /// Example: DS:\DeliveryServices\x splits into DeliveryServices and x. The walk starts at
        /// this root, asks it for DeliveryServices, then asks that wrapper for x, and returns null
        /// as soon as a step finds nothing. The bare root DS:\ splits into no segments and returns
        /// this root.
        /// </summary>
        public IItemWrapper GetObject(string path)
        {
            var objectNames = Helpers.SplitPath(path);

            IItemWrapper wrapper = (IItemWrapper)GetItem();

            try
            {
                foreach (var objectName in objectNames)
                {

                    if (!string.IsNullOrEmpty(objectName))
                    {
                        wrapper = wrapper.GetChildObject(objectName);
                        if (wrapper == null)
                        {
                            return null;
                        }
                    }
                }
                return wrapper;
            }
            catch (ConfigurationErrorsException exception)
            {
                var innerException = ((Exception)exception);

                while (innerException.InnerException != null && innerException.InnerException is TargetInvocationException)
                {
                    innerException = innerException.InnerException;
                }

                if (innerException is TargetInvocationException && innerException.InnerException != null)
                {
                    throw innerException.InnerException;
                }
                throw innerException;
            }
        }


        public virtual object GetItem()
        {
            return this;
        }

        /// <summary>
        /// The root cannot be replaced, removed, cleared, edited or extended, so each such call
        /// throws NotSupportedException.
        /// </summary>
        public virtual void SetItem(string itemName, object value)
        {
            throw new NotSupportedException();
        }

        public virtual bool IsItemContainer
        {
            get { return true; }
        }

        public virtual void Remove(string itemName)
        {
            throw new NotSupportedException();
        }

        public virtual void ClearItem()
        {
            throw new NotSupportedException();
        }

        public virtual bool HasChildItems()
        {
            return configurations.Count > 0;
        }

        public virtual IItemWrapper GetChildObject(string itemName)
        {
            return SelectItemByName(configurations, itemName);
        }

        /// <summary>
        /// Returns the first child whose Name equals itemName ignoring case, or null when none
        /// does.
        /// </summary>
        private static IItemWrapper SelectItemByName(IEnumerable<IItemWrapper> list, string itemName)
        {
            return list.FirstOrDefault(item =>
                                    item.Name.Equals(itemName, StringComparison.OrdinalIgnoreCase));
        }

        public virtual List<IItemWrapper> GetChildren()
        {
            // Returns a copy, so callers cannot change the internal child list.
            return configurations.ToList();
        }

        public virtual List<string> GetPSProperties()
        {
            // The root exposes no properties, so GetProperties reports each requested name as
            // missing.
            return new List<string>();
        }

        public virtual Wrappers.Property GetPSProperty(string propertyName)
        {
            return null;
        }

        public virtual void SetPSProperty(string propertyName, object propertyValue)
        {
            throw new NotSupportedException();
        }

        public virtual void ClearPSProperty(string propertyName)
        {
            throw new NotSupportedException();
        }

        public virtual void AddNewItem(string itemName, object value)
        {
            throw new NotSupportedException();
        }
    }
}
