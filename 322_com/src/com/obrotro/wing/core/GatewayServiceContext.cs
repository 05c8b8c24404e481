namespace com.obrotro.wing.core
{
    /// <summary>
    /// Outcome of remote gateway handling for a request.
    /// </summary>
    public class GatewayServiceResult
    {       
        /*
         * The gateway (if any) from remote handling (e.g. local NSG handling) 
         */
        public GatewayState Gateway { get; set; }
	
        /*
         * Did the remote handling provide some handling for the request?
         * e.g. local NSG handling would be true.
         *      direct connect on LAN would be false, as there is no remote handling
         */
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Zone, customer and feed values used when picking a gateway for a request; every property may
    /// be null.
    /// </summary>
    public class GatewayServiceContext
    {
        public string ZoneId { get; set; }
        public string ZoneName { get; set; }
        public string CustomerId { get; set; }
        public string UserName { get; set; }
        public string Product { get; set; }
        public string RestrictPoPs { get; set; }
        public string FeedGuid { get; set; }
        public string ServerAddress { get; set; }
    }
}
