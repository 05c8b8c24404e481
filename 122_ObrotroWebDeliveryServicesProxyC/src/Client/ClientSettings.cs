/*
 * Maps the clientSettings configuration section to and from the ReceiverForWeb ClientSettings
 * model. Each property reads or writes one named attribute or child element through the
 * ConfigurationElement indexer, keyed by the private name constants. Set pushes a model object
 * down into the child elements by calling each child's own Set. Get rebuilds a model by calling
 * each child's Get and casting the result to the matching model type. Xml renders the element as
 * XML once and then keeps that text.
 */
using System;
using System.IO;
using System.Text;

using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.Web.DeliveryServicesProxy.Config.Client.Plugins;


namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// Unqualified names such as AuthManager or StoreProxy resolve to the configuration elements in
    /// this namespace, because types of the enclosing namespace win over those imported by a using
    /// directive; that is why the model types are written with their full namespace.
    /// </summary>
    public class ClientSettings : ConfigurationElement, IConfigManagement
    {
        private const string AuthManagerAttribute = "authManager";
        private const string PrePopulatedCredentialsAttribute = "prePopulatedCredentials";
        private const string StoreProxyAttribute = "storeProxy";
        private const string PluginAssistantAttribute = "pluginAssistant";
        private const string UserInterfaceAttribute = "userInterface";
        private const string PluginsAttribute = "plugins";

        /// <summary>
        /// Holds the text built by the first read of Xml; nothing clears it, so property changes
        /// made after that read do not appear in Xml.
        /// </summary>
        private string ClientSettingsXML { get; set; }


        /// <summary> Authentication setting </summary>
        [ConfigurationProperty(AuthManagerAttribute, IsRequired = true, IsKey = false)]
        public AuthManager AuthManager
        {
            get { return (AuthManager)this[AuthManagerAttribute]; }
            set { this[AuthManagerAttribute] = value; }
        }

        [ConfigurationProperty(PrePopulatedCredentialsAttribute, IsRequired = false, IsKey = false)]
        public PrePopulatedCredentials PrePopulatedCredentials
        {
            get { return (PrePopulatedCredentials)this[PrePopulatedCredentialsAttribute]; }
            set { this[PrePopulatedCredentialsAttribute] = value; }
        }

        [ConfigurationProperty(StoreProxyAttribute, IsRequired = true, IsKey = false)]
        public StoreProxy StoreProxy
        {
            get { return (StoreProxy)this[StoreProxyAttribute]; }
            set { this[StoreProxyAttribute] = value; }
        }

        [ConfigurationProperty(PluginAssistantAttribute, IsRequired = true, IsKey = false)]
        public PluginAssistant PluginAssistant
        {
            get { return (PluginAssistant)this[PluginAssistantAttribute]; }
            set { this[PluginAssistantAttribute] = value; }
        }


        [ConfigurationProperty(UserInterfaceAttribute, IsRequired = true, IsKey = false)]
        public UserInterface UserInterface
        {
            get { return (UserInterface)this[UserInterfaceAttribute]; }
            set { this[UserInterfaceAttribute] = value; }
        }

        [ConfigurationProperty(PluginsAttribute, IsRequired = true, IsKey = false)]
        public PluginsElementCollection Plugins
        {
            get { return this[PluginsAttribute] as PluginsElementCollection; }
            set { this[PluginsAttribute] = value; }
        }


        public string Xml
        {
            get
            {
                if (ClientSettingsXML != null)
                {
                    return ClientSettingsXML;
                }

                // 1000 is only the starting capacity; the builder grows when the serialized
                // settings are longer.
                StringBuilder SettingsStringBuilder = new StringBuilder(1000);

                System.Xml.XmlWriter w = System.Xml.XmlWriter.Create(SettingsStringBuilder);
                w.WriteStartElement("clientSettings");

                // Serialize the element.
                this.SerializeElement(w, false);

                w.WriteEndElement();
                // Closing flushes any buffered output into the builder, so it must come before the
                // builder is read.
                w.Close();

                ClientSettingsXML = SettingsStringBuilder.ToString();

                return ClientSettingsXML;

            }
        }

     

        
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // A non-null object of another type makes the as cast yield null, and that case is
            // reported with NullReferenceException rather than an argument exception.
            var clientSettings = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.ClientSettings;
            if (clientSettings == null)
            {
                throw new NullReferenceException("ClientSettings");
            }

            // Children are updated in this order, and each child's Set throws on a null or
            // mistyped part, so a failure partway leaves the children before it already changed.
            this.AuthManager.Set(clientSettings.AuthManager);
            this.StoreProxy.Set(clientSettings.StoreProxy);
            
            this.PluginAssistant.Set(clientSettings.PluginAssistant);
            this.UserInterface.Set(clientSettings.UserInterface);
            this.Plugins.Set(clientSettings.Plugins);

        }


        public IConfigObject Get()
        {
            // Each child's Get returns IConfigObject; a child that returns a different model type
            // makes its cast here throw InvalidCastException.
            var clientSettings = new Obrotro.StoreFront.Model.ReceiverForWeb.ClientSettings
                {
                    AuthManager = (Obrotro.StoreFront.Model.ReceiverForWeb.AuthManager)this.AuthManager.Get(),
                    StoreProxy = (Obrotro.StoreFront.Model.ReceiverForWeb.StoreProxy)this.StoreProxy.Get(),
                    PluginAssistant = (Obrotro.StoreFront.Model.ReceiverForWeb.PluginAssistant) this.PluginAssistant.Get(),
                    UserInterface = (Obrotro.StoreFront.Model.ReceiverForWeb.UserInterface) this.UserInterface.Get(),
                    Plugins = (ClientPlugins) this.Plugins.Get()
                };

            return clientSettings;
        }

    }
}
