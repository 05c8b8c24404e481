/*
 * Holds the ordered "serviceRecord" entries and converts them to and from the ServiceRecords
 * model. Set discards the existing entries and builds one ServiceRecordElement per model record
 * through that element's Set. Get returns a new ServiceRecords holding each element's
 * ServiceRecord in Entries order.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using StoreFront.Model.Roaming;
    using StoreFrontConfiguration.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    [ConfigurationCollection(typeof(ServiceRecordElement), AddItemName = ServiceRecordElementName)]
    [OrderedCollection]
    public class ServiceRecordElementCollection : ConfigurationElementCollection<string, ServiceRecordElement>, IConfigManagement 
    {
        /// <summary>
        /// Name of configuration element
        /// </summary>
        private const string ServiceRecordElementName = "serviceRecord";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var records = configurationObject as ServiceRecords;

            if (records == null)
            {
                throw new NullReferenceException("ServiceRecords");
            }

            // Clearing first means records removed from the model also disappear from
            // configuration; a record whose Set throws stops the loop with the earlier records
            // already added.
            this.Clear();

            foreach (var serviceRecord in records)
            {
                var record = new ServiceRecordElement();
                record.Set(serviceRecord);
                this.Add(record);
            }
        }

        public IConfigObject Get()
        {
            var srs = new ServiceRecords();
            this.Entries().ToList().ForEach(ent => srs.Add((ServiceRecord)ent.Get()));

            return srs;
        }
    }
}
