/*
 * Pairs a service reference key with its metadata element and converts the pair to and from an
 * AnnotatedServiceRecord model. Set checks the argument type, delegates the metadata copy to
 * MetadataElement.Set and then stores the reference. Get builds a new record from the same two
 * parts.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class AnnotatedServiceRecordElement : ConfigurationElement, IConfigManagement
    {
        private const string ServiceRecordElementName = "serviceRef";
        private const string MetadataElementName = "metadata";

        [ConfigurationProperty(ServiceRecordElementName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string ServiceRef
        {
            // The getters use as, so a stored value of another type reads as null instead of
            // throwing.
            get { return this[ServiceRecordElementName] as string; }

            set { this[ServiceRecordElementName] = value; }
        }

        [ConfigurationProperty(MetadataElementName, IsKey = false, IsRequired = true)]
        public MetadataElement Metadata
        {
            get { return this[MetadataElementName] as MetadataElement; }

            set { this[MetadataElementName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var asr = configurationObject as AnnotatedServiceRecord;
            if (asr == null)
            {
                throw new NullReferenceException("AnnotatedServiceRecord");
            }

            // Metadata is copied first. MetadataElement.Set throws ArgumentNullException when the
            // record has no metadata, and in that case ServiceRef is left unchanged.
            Metadata.Set(asr.Metadata);
            ServiceRef = asr.ServiceRef;
        }

        public IConfigObject Get()
        {
            return new AnnotatedServiceRecord
            {
                Metadata = (Metadata)Metadata.Get(),
                ServiceRef = ServiceRef
            };
        }
    }
}
