namespace Obrotro.DeliveryServices.Security.Certificates.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.StoreFront.Model.Common;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Defines a collection of Obrotro.DeliveryServices.Security.Certificates.Configuration element (
    /// Obrotro.DeliveryServices.Security.Certificates.Configuration.CertificateElement )
    /// </summary>
    [ConfigurationCollection(typeof(CertificateElement))]
    public sealed class CertificateCollection : ConfigurationElementCollection<string, CertificateElement>, IConfigManagement
    {
        /// <summary>
        /// Gets the element at the specified key value.
        /// </summary>
        /// <param name="key">The key value of the element to return.</param>
        /// <returns>The element at the specified key value.</returns>
        public new CertificateElement this[string key] { get { return (CertificateElement)BaseGet(key); } }

        /// <summary>
        /// Replaces every entry with the contents of a Certificates object. Any other IConfigObject
        /// type throws a NullReferenceException.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var certificates = configurationObject as Certificates;
            if (certificates == null)
            {
                throw new NullReferenceException("Certificates");
            }
            // Clearing first makes the collection mirror the input exactly, rather than merging
            // with it.
            base.Clear();

            foreach (var cer in certificates)
            {
                base.Add(new CertificateElement
                {
                    Id = cer.Id,
                    Thumbprint = cer.Thumbprint
                });
            }
        }

        /// <summary>
        /// Returns the configuration object that this has parsed into.
        /// </summary>
        /// <returns>IConfigObject specific to implementation</returns>
        public IConfigObject Get()
        {
            // Builds a new model object on each call; later edits to it do not change this
            // collection.
            var cers = new Certificates();
            cers.AddRange(Entries().Select(cer => new Obrotro.StoreFront.Model.Common.Certificate(cer.Id) { Thumbprint = cer.Thumbprint }));
            return cers;
        }

        /// <summary>
        /// Thumbprints are returned in entry order, as a new list on each call.
        /// </summary>
        public List<string> CertificateThumbprints
        {
            get
            {
                return Entries().Select(ent => ent.Thumbprint).ToList();
            }
        }
    }
}
