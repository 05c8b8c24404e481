/*
 * Links a service reference string to its metadata. The constructor creates empty metadata, and
 * Clone copies the reference along with a fresh copy of the metadata.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class AnnotatedServiceRecord : IConfigObject
    {
        public string ServiceRef { get; set; }
        
        public Metadata Metadata { get; set; }

        public AnnotatedServiceRecord()
        {
            Metadata = new Metadata();
        }

        public AnnotatedServiceRecord Clone()
        {
            return new AnnotatedServiceRecord
            {
                ServiceRef = ServiceRef,
                Metadata = Metadata.Clone()
            };
        }

    }
}
