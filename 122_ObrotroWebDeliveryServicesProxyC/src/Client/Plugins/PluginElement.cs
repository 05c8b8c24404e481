using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client.Plugins
{
    /// <summary>
    /// One client plugin: its name, source, and the scripts, styles and parameters it loads with.
    /// </summary>
    public class PluginElement : ConfigurationElement, IConfigManagement
    {
        private const string NameAttribute = "name";
        private const string SourceAttribute = "source";
        private const string ScriptsElement = "scripts";
        private const string StylesElement = "styles";
        private const string ParametersElement = "parameters";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(SourceAttribute, IsRequired = false, DefaultValue = "")]
        public string Source
        {
            get { return (string)this[SourceAttribute]; }
            set { this[SourceAttribute] = value; }
        }

        [ConfigurationProperty(ScriptsElement, IsRequired = false)]
        public ScriptCollection Scripts
        {
            get { return (ScriptCollection)this[ScriptsElement]; }
        }

        [ConfigurationProperty(StylesElement, IsRequired = false)]
        public StyleCollection Styles
        {
            get { return (StyleCollection)this[StylesElement]; }
        }

        [ConfigurationProperty(ParametersElement, IsRequired = false)]
        public ParameterCollection Parameters
        {
            get { return (ParameterCollection)this[ParametersElement]; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var plugin = configurationObject as ClientPlugin;
            if (plugin == null)
            {
                throw new NullReferenceException("ClientPlugin");
            }
            Name = plugin.Name;
            Source = plugin.Source ?? "";
            Scripts.Clear();
            plugin.Scripts.ToList().ForEach(script => Scripts.Add(new SourceElement { Source = script.Source }));
            Styles.Clear();
            plugin.Styles.ToList().ForEach(style => Styles.Add(new SourceElement { Source = style.Source }));
            Parameters.Clear();
            plugin.Parameters.ToList().ForEach(param => Parameters.Add(new ParameterElement { Name = param.Name, Value = param.Value }));
        }

        public IConfigObject Get()
        {
            var plugin = new ClientPlugin(Name) { Source = Source };
            Scripts.Entries().ToList().ForEach(ent => plugin.Scripts.Add(new ClientScript { Source = ent.Source }));
            Styles.Entries().ToList().ForEach(ent => plugin.Styles.Add(new ClientStyle { Source = ent.Source }));
            Parameters.Entries().ToList().ForEach(ent => plugin.Parameters.Add(new ClientParameter { Name = ent.Name, Value = ent.Value }));
            return plugin;
        }
    }

    /// <summary>A script or style file of a plugin, keyed by its source.</summary>
    public class SourceElement : ConfigurationElement
    {
        private const string SourceAttribute = "source";

        [ConfigurationProperty(SourceAttribute, IsRequired = true, IsKey = true)]
        public string Source
        {
            get { return (string)this[SourceAttribute]; }
            set { this[SourceAttribute] = value; }
        }
    }

    [ConfigurationCollection(typeof(SourceElement), AddItemName = "script")]
    public class ScriptCollection : ConfigurationElementCollection<string, SourceElement>
    {
    }

    [ConfigurationCollection(typeof(SourceElement), AddItemName = "style")]
    public class StyleCollection : ConfigurationElementCollection<string, SourceElement>
    {
    }

    /// <summary>A named parameter handed to a plugin.</summary>
    public class ParameterElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string ValueAttribute = "value";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(ValueAttribute, IsRequired = false, DefaultValue = "")]
        public string Value
        {
            get { return (string)this[ValueAttribute]; }
            set { this[ValueAttribute] = value; }
        }
    }

    [ConfigurationCollection(typeof(ParameterElement), AddItemName = "parameter")]
    public class ParameterCollection : ConfigurationElementCollection<string, ParameterElement>
    {
    }
}
