/*
 * Links the protocol-handler configuration element to the ProtocolHandler model and copies three
 * values in each direction. Set takes a model and writes its Enabled flag, platforms string and
 * double-hop skip flag into the element. Get returns a new model built from the element's current
 * values.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class ProtocolHandler : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttribute = "enabled";
        private const string PlatformsAttribute = "platforms";
        private const string SkipDoubleHopCheckWhenDisabledAttribute = "skipDoubleHopCheckWhenDisabled";

        /// <summary>
        /// Required with no default, unlike the other two attributes, which may be left out.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true, IsKey = false)]
        public bool Enabled
        {
            get { return (bool) this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        /// <summary>
        /// Optional free-form text; when the attribute is left out it reads back as an empty
        /// string, not null.
        /// </summary>
        [ConfigurationProperty(PlatformsAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string Platforms
        {
            get { return (string) this[PlatformsAttribute]; }
            set { this[PlatformsAttribute] = value; }
        }

        /// <summary>
        /// Optional; when the attribute is absent, the indexer returns the declared default of
        /// false.
        /// </summary>
        [ConfigurationProperty(SkipDoubleHopCheckWhenDisabledAttribute, IsRequired = false, IsKey = false, DefaultValue = false)]
        public bool SkipDoubleHopCheckWhenDisabled
        {
            get { return (bool)this[SkipDoubleHopCheckWhenDisabledAttribute]; }
            set { this[SkipDoubleHopCheckWhenDisabledAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");
            // Fully qualified because the model type shares this element's name; a null result
            // from the cast is raised as a NullReferenceException.
            var protocolHandler = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.ProtocolHandler;
            if (protocolHandler == null) throw new NullReferenceException("ProtocolHandler");
            this.Enabled = protocolHandler.Enabled;
            this.Platforms = protocolHandler.Platforms;
            this.SkipDoubleHopCheckWhenDisabled = protocolHandler.SkipDoubleHopCheckWhenDisabled;
        }

        public IConfigObject Get()
        {
            return new Obrotro.StoreFront.Model.ReceiverForWeb.ProtocolHandler
                {
                    Enabled = this.Enabled,
                    Platforms = this.Platforms,
                    SkipDoubleHopCheckWhenDisabled = this.SkipDoubleHopCheckWhenDisabled
                };
        }
    }
}
