/*
 * Maps the connection settings (retry attempts, timeout, loopback mode and port, and proxy)
 * between the config file and the Communication model object. Set writes the scalar values and
 * passes the proxy model to the nested Proxy element. Get reads them back and parses the loopback
 * string into LoopbackOption. The forwarded-headers collection is read from the config file only;
 * neither Set nor Get touches it.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class Communication : ConfigurationElement, IConfigManagement
    {
        const string AttemptsAttribute = "attempts";
        const string TimeoutAttribute = "timeout";
        const string LoopbackAttribute = "loopback";
        const string LoopbackPortUsingHttpAttribute = "loopbackPortUsingHttp";
        const string ProxyAttribute = "proxy";
        const string ForwardedHeadersElementName = "forwardedHeaders";

        /// <summary>
        /// LoopbackOn is the default of the loopback attribute, and LoopbackDefaultPortUsingHttp,
        /// 80, is the default of loopbackPortUsingHttp.
        /// </summary>
        const string LoopbackOn = "On";
        const string LoopbackOff = "Off";
        const string LoopbackOnUsingHttp = "OnUsingHttp";
        const int LoopbackDefaultPortUsingHttp = 80;

        [ConfigurationProperty(AttemptsAttribute, IsRequired = true, IsKey = false)]
        public int Attempts
        {
            get { return (int) this[AttemptsAttribute]; }
            set { this[AttemptsAttribute] = value; }
        }

        [ConfigurationProperty(TimeoutAttribute, IsRequired = true, IsKey = false)]
        public TimeSpan Timeout
        {
            get { return (TimeSpan) this[TimeoutAttribute]; }
            set { this[TimeoutAttribute] = value; }
        }

        /// <summary>
        /// Stored as text rather than as LoopbackOption; Set writes the enum's ToString and Get
        /// parses it back.
        /// </summary>
        [ConfigurationProperty(LoopbackAttribute, IsRequired = true, IsKey = false, DefaultValue = LoopbackOn)]
        public string Loopback
        {
            get { return (string) this[LoopbackAttribute]; }
            set { this[LoopbackAttribute] = value; }
        }

        [ConfigurationProperty(LoopbackPortUsingHttpAttribute, IsRequired = true, IsKey = false, DefaultValue = LoopbackDefaultPortUsingHttp)]
        public int LoopbackPortUsingHttp
        {
            get { return (int)this[LoopbackPortUsingHttpAttribute]; }
            set { this[LoopbackPortUsingHttpAttribute] = value; }
        }

        [ConfigurationProperty(ProxyAttribute, IsRequired = true, IsKey = false)]
        public Proxy Proxy
        {
            get { return (Proxy) this[ProxyAttribute]; }
            set { this[ProxyAttribute] = value; }
        }

        /// <summary>
        /// Optional in the file, unlike the other properties here.
        /// </summary>
        [ConfigurationProperty(ForwardedHeadersElementName, IsRequired = false, IsKey = false)]
        public ForwardedHeadersCollection ForwardedHeaders
        {
            get { return (ForwardedHeadersCollection)this[ForwardedHeadersElementName]; }
            set { this[ForwardedHeadersElementName] = value; }
        }

        /// <summary>
        /// Throws on null or on any object that is not the model's Communication type, which shares
        /// this class's name and is therefore written with its full namespace.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var comms = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.Communication;
            if (comms == null)
            {
                throw new System.NullReferenceException("Communication");
            }
            Attempts = comms.Attempts;
            this.Timeout = comms.Timeout;
            this.Loopback = comms.Loopback.ToString();
            this.LoopbackPortUsingHttp = comms.LoopbackPortUsingHttp;
            // The nested Proxy element is updated in place through its own Set rather than
            // replaced.
            this.Proxy.Set(comms.Proxy);
        }

        /// <summary>
        /// Loopback is parsed with LoopbackOption.On passed as the default, and the proxy model
        /// from Proxy.Get is cast to the model's Proxy type.
        /// </summary>
        public IConfigObject Get()
        {
            return new Obrotro.StoreFront.Model.ReceiverForWeb.Communication
            {
                Attempts = this.Attempts,
                Proxy = (Obrotro.StoreFront.Model.ReceiverForWeb.Proxy) this.Proxy.Get(),
                Timeout = this.Timeout,
                Loopback = EnumParser<LoopbackOption>.Parse(this.Loopback, LoopbackOption.On),
                LoopbackPortUsingHttp = this.LoopbackPortUsingHttp
            };
        }
    }
}
