using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    /// <summary>
    /// One trusted issuer: its id, optional location and the name of the certificate that
    /// verifies its tokens.
    /// </summary>
    public class TrustedIssuerElement : ConfigurationElement, IConfigManagement
    {
        private const string IdPropertyName = "id";
        private const string LocationPropertyName = "location";
        private const string VerifyIdPropertyName = "verifyId";

        [ConfigurationProperty(IdPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Id
        {
            get { return this[IdPropertyName] as string; }
            set { this[IdPropertyName] = value; }
        }

        [ConfigurationProperty(LocationPropertyName, IsRequired = false, DefaultValue = "")]
        public string Location
        {
            get { return this[LocationPropertyName] as string; }
            set { this[LocationPropertyName] = value; }
        }

        [ConfigurationProperty(VerifyIdPropertyName, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string VerifyId
        {
            get { return this[VerifyIdPropertyName] as string; }
            set { this[VerifyIdPropertyName] = value; }
        }

        public ITrustedIssuerSettings TrustedIssuerSettings
        {
            get
            {
                return new TrustedIssuerSettingsBase
                {
                    Id = Id,
                    Location = Location,
                    VerifyId = VerifyId,
                    VerifyIds = new List<string> { VerifyId }
                };
            }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (null == configurationObject)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var trustedIssuer = configurationObject as TrustedIssuer;
            if (null == trustedIssuer)
            {
                throw new NullReferenceException("TrustedIssuer");
            }

            Id = trustedIssuer.Id;
            Location = trustedIssuer.Url ?? string.Empty;
            VerifyId = trustedIssuer.VerifyId;
        }

        public IConfigObject Get()
        {
            return new TrustedIssuer(Id) { Url = Location, VerifyId = VerifyId };
        }
    }
}
