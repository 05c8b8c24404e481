/*
 * Holds ICA file signing settings for a store: whether signing is on, the hash algorithm, the
 * signing certificate, and default template and client type names. The constructor sets the hash
 * algorithm to sha1.
 */
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    public class Ica
    {
        public StoreService Store { get; internal set; }

        public bool IcaFileSigning { get; set; }
        
        public string HashAlgorithm { get; set; }
        
        public Certificate SigningCertificate { get; set; }

        public string DefaultTemplateName { get; set; }
        
        public string DefaultClientType { get; set; }
        
        public Ica(StoreService store)
        {
            HashAlgorithm = "sha1";
            this.DefaultTemplateName = DefaultTemplateName;
            this.DefaultClientType = DefaultClientType;
            Store = store;
        }
        public Ica Clone()
        {
            // The clone points at the same StoreService rather than a copy, and gets its own
            // certificate copy only when one is set.
            return new Ica(Store)
            {
                IcaFileSigning = IcaFileSigning,
                HashAlgorithm =  HashAlgorithm,
                SigningCertificate = SigningCertificate != null ? SigningCertificate.Clone() : null
            };
        }
    }
}
