/*
 * Maps two string attributes, listURL and resourceDetails, between this configuration element and
 * the ReceiverForWeb ResourcesProxy model. Set copies the values in, and Get copies them out.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class ResourcesProxy : ConfigurationElement, IConfigManagement
    {
        private const string ListURLAttribute = "listURL";
        private const string ResourceDetailsAttribute = "resourceDetails";


        /// <summary>
        /// Both attributes are marked required but also carry an empty-string default.
        /// </summary>
        [ConfigurationProperty(ListURLAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string ListURL
        {
            get { return (string)this[ListURLAttribute]; }
            set { this[ListURLAttribute] = value; }
        }


        [ConfigurationProperty(ResourceDetailsAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string ResourceDetails
        {
            get { return (string)this[ResourceDetailsAttribute]; }
            set { this[ResourceDetailsAttribute] = value; }
        }


        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any other model type makes the cast yield null and raises NullReferenceException.
            var resourcesProxy = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.ResourcesProxy;
            if (resourcesProxy == null)
            {
                throw new NullReferenceException("ResourcesProxy");
            }

            // The model's ListUrl is stored under the listURL attribute through the ListURL
            // property.
            this.ListURL = resourcesProxy.ListUrl;
            this.ResourceDetails = resourcesProxy.ResourceDetails;         
            
        }

        public IConfigObject Get()
        {
            // A fresh model is built on each call, so a caller that changes the returned object
            // does not alter this element.
            var resourcesProxy = new Obrotro.StoreFront.Model.ReceiverForWeb.ResourcesProxy
            {
                ListUrl = this.ListURL,
                ResourceDetails = this.ResourceDetails
            };

            return resourcesProxy;
        }
    }
}
