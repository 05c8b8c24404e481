/*
 * A plain data holder for one session: its id, initial application and resource id, aggregation
 * flag, publisher, server type and launch URL.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState
{
    public class Session
    {
        public string Id { get; set; }
        public string InitialApp { get; set; }
        public bool InitialAppResourceAggregated { get; set; }
        public string InitialAppResourceId { get; set; }
        public string PublisherName { get; set; }
        public string ServerType { get; set; }
        public string LaunchIcaUrl { get; set; }
    }
}
