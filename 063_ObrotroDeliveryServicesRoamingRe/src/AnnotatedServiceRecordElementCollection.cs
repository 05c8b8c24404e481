/*
 * Keeps an ordered list of annotated service record elements and converts it to and from an
 * AnnotatedServiceRecords model. Set rebuilds the entries by creating one element per record and
 * letting AnnotatedServiceRecordElement.Set fill it. Get converts each entry back and gathers the
 * results into a new AnnotatedServiceRecords.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    [System.Configuration.ConfigurationCollection(typeof (AnnotatedServiceRecordElement), AddItemName = "annotatedServiceRecord")]
    [OrderedCollection]
    public class AnnotatedServiceRecordElementCollection : ConfigurationElementCollection<string, AnnotatedServiceRecordElement>, IConfigManagement
    {
        private const string AnnotatedServiceRecordElementName = "annotatedServiceRecord";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var asrs = configurationObject as AnnotatedServiceRecords;
            if (asrs == null)
            {
                throw new NullReferenceException("AnnotatedServiceRecords");
            }

            Clear();
            // Each record is checked by the element's Set before Add. A record without metadata
            // therefore throws part way through, after Clear has run and the earlier records were
            // added.
            foreach (var asr in asrs)
            {
                var element = new AnnotatedServiceRecordElement();
                element.Set(asr);
                Add(element);
            }
        }

        public IConfigObject Get()
        {
            var asrs = new AnnotatedServiceRecords();
            // The cast relies on each entry's Get returning an AnnotatedServiceRecord, which
            // AnnotatedServiceRecordElement.Get always does.
            Entries().ToList().ForEach(ent => asrs.Add((AnnotatedServiceRecord)ent.Get()));
            return asrs;
        }
    }
}
