/*
 * Maps the receiverConfiguration element, which holds an enabled flag and an optional download
 * URL, to the ReceiverForWeb ReceiverConfiguration model and back.
 */
using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class ReceiverConfiguration : ConfigurationElement, IConfigManagement
    {
        private const string EnabledAttribute = "enabled";
        private const string DownloadUrlAttribute = "downloadURL";


        /// <summary>
        /// Required and with no DefaultValue, unlike DownloadUrl, which reads as an empty string
        /// when downloadURL is missing.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = true, IsKey = false)]
        public bool Enabled
        {
            get { return (bool) this[EnabledAttribute]; }

            set { this[EnabledAttribute] = value; }
        }

        [ConfigurationProperty(DownloadUrlAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string DownloadUrl
        {
            get { return (string) this[DownloadUrlAttribute]; }

            set { this[DownloadUrlAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // An object of any other type makes the cast yield null and raises
            // NullReferenceException.
            var receiverConfiguration = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.ReceiverConfiguration;
            if (receiverConfiguration == null)
            {
                throw new NullReferenceException("ReceiverConfiguration");
            }

            // Set and Get copy both fields unchanged in each direction, so a round trip gives back
            // the same values.
            this.Enabled = receiverConfiguration.Enabled;
            this.DownloadUrl = receiverConfiguration.DownloadUrl;
        }

        public IConfigObject Get()
        {
            var receiverConfiguration = new Obrotro.StoreFront.Model.ReceiverForWeb.ReceiverConfiguration
                {
                    DownloadUrl = this.DownloadUrl,
                    Enabled = this.Enabled
                };

            return receiverConfiguration;
        }

    }
}
