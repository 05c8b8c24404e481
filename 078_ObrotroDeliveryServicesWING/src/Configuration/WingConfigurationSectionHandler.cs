using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Configuration.WING
{
    /// <summary>
    /// The WING configurations section: one entry per WING instance, each naming the farmset,
    /// authentication and resources settings groups it is built from.
    /// </summary>
    public class WingConfigurationSectionHandler : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(WingConfigurationElement), AddItemName = "wingConfiguration")]
        public WingConfigurationElementCollection Configurations
        {
            get { return (WingConfigurationElementCollection)this[""]; }
        }
    }

    /// <summary>
    /// The WING configurations of the section.
    /// </summary>
    public class WingConfigurationElementCollection : ConfigurationElementCollection<string, WingConfigurationElement>
    {
    }

    /// <summary>
    /// One WING instance: where its farmset, authentication and resources settings are.
    /// </summary>
    public class WingConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("farmsetPath", DefaultValue = "obrotro.deliveryservices/wing/farmsets")]
        public string FarmsetPath
        {
            get { return (string)this["farmsetPath"]; }
            set { this["farmsetPath"] = value; }
        }

        [ConfigurationProperty("farmsetName", DefaultValue = "Default")]
        public string FarmsetName
        {
            get { return (string)this["farmsetName"]; }
            set { this["farmsetName"] = value; }
        }

        [ConfigurationProperty("authenticationPath", DefaultValue = "obrotro.deliveryservices/wing/authentication")]
        public string AuthenticationPath
        {
            get { return (string)this["authenticationPath"]; }
            set { this["authenticationPath"] = value; }
        }

        [ConfigurationProperty("authenticationName", DefaultValue = "Default")]
        public string AuthenticationName
        {
            get { return (string)this["authenticationName"]; }
            set { this["authenticationName"] = value; }
        }

        [ConfigurationProperty("resourcesPath")]
        public string ResourcesPath
        {
            get { return (string)this["resourcesPath"]; }
            set { this["resourcesPath"] = value; }
        }

        [ConfigurationProperty("resourcesName")]
        public string ResourcesName
        {
            get { return (string)this["resourcesName"]; }
            set { this["resourcesName"] = value; }
        }
    }

    /// <summary>
    /// A named group of WING settings, given as the engine's configuration parser reads them:
    /// &lt;add name="..." value="..."/&gt;.
    /// </summary>
    public class WingSettingsGroupElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ObjectCollection Settings
        {
            get { return (ObjectCollection)this[""]; }
        }

        /// <summary>
        /// The settings of the group, keyed by name.
        /// </summary>
        public IDictionary<string, string> ToDictionary()
        {
            return Settings.Entries().Where(setting => setting.IsValueSet).ToDictionary(setting => setting.Name, setting => setting.Value);
        }
    }

    /// <summary>
    /// Named groups of WING settings.
    /// </summary>
    public class WingSettingsGroupCollection : ConfigurationElementCollection<string, WingSettingsGroupElement>
    {
        public new WingSettingsGroupElement this[string name]
        {
            get { return (WingSettingsGroupElement)BaseGet(name); }
        }
    }
}

namespace Obrotro.DeliveryServices.Configuration.WING.Farms
{
    /// <summary>
    /// The farmsets section: groups of WING farm settings, one per farmset.
    /// </summary>
    public class FarmsetsSectionHandler : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(WingSettingsGroupElement), AddItemName = "farmset")]
        public WingSettingsGroupCollection Farmsets
        {
            get { return (WingSettingsGroupCollection)this[""]; }
        }
    }
}

namespace Obrotro.DeliveryServices.Configuration.WING.Authentication
{
    /// <summary>
    /// The WING authentication section: groups of WING authentication settings.
    /// </summary>
    public class AuthSectionHandler : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(WingSettingsGroupElement), AddItemName = "settingsGroup")]
        public WingSettingsGroupCollection SettingsGroups
        {
            get { return (WingSettingsGroupCollection)this[""]; }
        }
    }
}
