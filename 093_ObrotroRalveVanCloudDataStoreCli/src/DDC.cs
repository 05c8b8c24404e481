/*
 * Plain property bags: a DDCList carries a host FQDN, a revision, a last-modified time and a
 * dictionary of DDC entries keyed by string.
 */
using System.Collections.Generic;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    // Wrapper classes to serialize DDCList to the format expected by the datastore service

    public class DDC
    {
        public string BuildName { get; set; }
        public string HostName { get; set; }
        public string Ip { get; set; }
        public List<string> Services { get; set; }
    }

    public sealed class DDCList
    {
        public DDCList()
        {
            // Starting empty lets callers add entries without a null check, though the public
            // setter can still assign null.
            Instances = new Dictionary<string, DDC>();
        }

        public string HostnameFqdn { get; set; }
        public Dictionary<string, DDC> Instances { get; set; }

        public long Revision { get; set; }
        public System.DateTime LastModified { get; set; }
    }
}
