/*
 * Maps three URL attributes, listAvailableURL, disconnectURL and logoffURL, between this
 * configuration element and the ReceiverForWeb SessionsProxy model. Set and Get copy each value
 * unchanged.
 */
using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class SessionsProxy : ConfigurationElement, IConfigManagement
    {
        private const string ListAvailableUrlAttribute = "listAvailableURL";
        private const string DisconnectUrlAttribute = "disconnectURL";
        private const string LogoffUrlAttribute = "logoffURL";


        /// <summary>
        /// All three attributes are required and declare no DefaultValue, unlike the URL attributes
        /// of ResourcesProxy and ReceiverConfiguration, which default to an empty string.
        /// </summary>
        [ConfigurationProperty(ListAvailableUrlAttribute, IsRequired = true, IsKey = false)]
        public string ListAvailableUrl
        {
            get { return (string) this[ListAvailableUrlAttribute]; }
            set { this[ListAvailableUrlAttribute] = value; }
        }
        

        [ConfigurationProperty(DisconnectUrlAttribute, IsRequired = true, IsKey = false)]
        public string DisconnectUrl
        {
            get { return (string) this[DisconnectUrlAttribute]; }
            set { this[DisconnectUrlAttribute] = value; }
        }
        

        [ConfigurationProperty(LogoffUrlAttribute, IsRequired = true, IsKey = false)]
        public string LogoffUrl
        {
            get { return (string) this[LogoffUrlAttribute]; }
            set { this[LogoffUrlAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // A non-null object of another type makes the cast yield null and raises
            // NullReferenceException.
            var sessionsProxy = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.SessionsProxy;
            if (sessionsProxy == null)
            {
                throw new NullReferenceException("SessionsProxy");
            }

            // Values are copied exactly as given; no check is made here for an empty or malformed
            // URL.
            this.ListAvailableUrl = sessionsProxy.ListAvailableUrl;
            this.DisconnectUrl = sessionsProxy.DisconnectUrl;
            this.LogoffUrl = sessionsProxy.LogoffUrl;
        }

        public IConfigObject Get()
        {
            // Each call returns a new model object built from the attribute values stored at that
            // moment.
            var sessionsProxy = new Obrotro.StoreFront.Model.ReceiverForWeb.SessionsProxy
                {
                    DisconnectUrl = this.DisconnectUrl,
                    ListAvailableUrl = this.ListAvailableUrl,
                    LogoffUrl = this.LogoffUrl
                };

            return sessionsProxy;
        }

    }
}
