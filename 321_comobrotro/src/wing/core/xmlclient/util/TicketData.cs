using System;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Simple data structure to contain the information from a Brokered service as returned from the
    /// ICA File Service and the Web Interface Applications service.
    ///
    /// This data structure is used as input to those two services - but are not intended to be used in any
    /// other service type.
    /// </summary>
    public class TicketData
    {
        public string Ticket { get; set; }
        public string Tag { get; set; }
        public string FarmName { get; set; }
        public DateTime ExpiryTime { get; set; }
    }
}
