namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// A successful launch result without a servable file.
    /// </summary>
    public class OtherLaunchSuccessful
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OtherLaunchSuccessful"/> class.
        /// </summary>
        /// <param name="ticket">The launch ticket.</param>
        /// <param name="fragments">The ticket fragments.</param>
        /// <param name="addresses">The launch addresses.</param>
        public OtherLaunchSuccessful(string ticket, OtherDetailTicketFragments fragments, IEnumerable<OtherDetailAddress> addresses)
        {
            // ToList takes a snapshot, so later changes to the caller's sequence do not show
            // through Addresses. A null addresses argument makes ToList throw
            // ArgumentNullException before Ticket is built.
            Addresses = new ReadOnlyCollection<OtherDetailAddress>(addresses.ToList());
            Ticket = new OtherDetailTicket(ticket, fragments);
        }

        /// <summary>
        /// Gets the addresses.
        /// </summary>
        public ReadOnlyCollection<OtherDetailAddress> Addresses { get; private set; }

        /// <summary>
        /// Gets the ticket.
        /// </summary>
        public OtherDetailTicket Ticket { get; private set; }
    }
}
