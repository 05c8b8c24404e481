/*
 * Site link data layered on AdBaseCoreObject: replication cost, three replication switches and the
 * names of linked sites.
 */
namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiGetSiteLink : AdBaseCoreObject
    {
        public int Cost { get; set; }

        public bool DataCompressionEnabled { get; set; }

        public bool NotificationEnabled { get; set; }

        public bool ReciprocalReplicationEnabled { get; set; }

        /// <summary>
        /// Null unless assigned.
        /// </summary>
        public string[] Sites { get; set; }
    }
}
