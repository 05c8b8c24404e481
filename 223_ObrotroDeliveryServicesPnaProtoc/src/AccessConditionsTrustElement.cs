/*
 * Maps a single access-conditions trust entry between two required configuration attributes and an
 * AccessConditionsTrust model object. Set copies the model's server name and certificate id into
 * the element. Get builds a new model from the element's current values. Because serverName is
 * marked as the key, it is what tells one trust apart from another within the collection that
 * holds these elements.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Configuration;
namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration
{
    public class AccessConditionsTrustElement : ConfigurationElement, IConfigManagement
    {
        private const string ServerNamePropertyName = "serverName";
        private const string CertificateIdPropertyName = "certificateId";

        [ConfigurationProperty(ServerNamePropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string ServerName
        {
            get
            {
                // The "as string" cast yields null, not an exception, if the stored value is not a
                // string.
                return base[ServerNamePropertyName] as string;
            }
            set { base[ServerNamePropertyName] = value; }
        }

        [ConfigurationProperty(CertificateIdPropertyName, IsRequired = true, DefaultValue = "0")]
        public string CertificateId
        {
            get { return base[CertificateIdPropertyName] as string; }
            set { base[CertificateIdPropertyName] = value; }
        }

        #region IConfigManagement Members

        /// <summary>
        /// Sets the specified configuration object.
        /// </summary>
        /// <param name="configurationObject">The configuration object.</param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // A non-null object of any other type fails this cast and is rejected below with
            // NullReferenceException, unlike the ArgumentNullException used for a null argument.
            var trust = configurationObject as AccessConditionsTrust;

            if (trust == null)
            {
                throw new NullReferenceException("AccessConditionsTrust");
            }

            ServerName = trust.ServerName;
            CertificateId = trust.CertificateId;
        }

        /// <summary>
        /// Gets this instance.
        /// </summary>
        /// <returns>This instance</returns>
        public IConfigObject Get()
        {
            // A new model object is built on each call, so edits to the returned object do not
            // reach this element unless it is passed back through Set.
            return new AccessConditionsTrust(ServerName, CertificateId);
        }
        #endregion
    }
}
