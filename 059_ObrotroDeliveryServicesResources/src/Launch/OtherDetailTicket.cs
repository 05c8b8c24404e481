namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    /// <summary>
    /// A ticket for resource details.
    /// </summary>
    public class OtherDetailTicket
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OtherDetailTicket" /> class.
        /// </summary>
        /// <param name="ticket">The ticket.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="domain">The domain.</param>
        public OtherDetailTicket(string ticket, string username, string password, string domain)
            : this(ticket, new OtherDetailTicketFragments(username, password, domain))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OtherDetailTicket" /> class.
        /// </summary>
        /// <param name="value">The ticket value.</param>
        /// <param name="fragments">The fragments.</param>
        public OtherDetailTicket(string value, OtherDetailTicketFragments fragments)
        {
            // Nothing here is null-checked, so a null fragments argument leaves Fragments null.
            // The four-string constructor always builds a new fragments object, so only this
            // overload can produce a null Fragments.
            Value = value;
            Fragments = fragments;
        }

        /// <summary>
        /// Gets the ticket fragments.
        /// </summary>
        public OtherDetailTicketFragments Fragments { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value { get; private set; }
    }
}
