namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    /// Specifies the type of a ticket.
    /// </summary>
    public enum TicketType
    {
        /// <summary>
        /// Used internally to represent tickets that haven't been initialized
        /// with a valid type.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that a ticket is long-lived - the ticket will continue to
        /// be valid until its expiration, or until it is explicitly deleted, regardless
        /// of how many times it has been used.
        /// </summary>
        LongLived,

        /// <summary>
        /// Specifies that only one get operation may be performed on the ticket,
        /// after which the ticket is scheduled for deletion.
        /// </summary>
        SingleUse,

        /// <summary>
        /// Specifies that a ticket holds secret data (such as the cloud credential wallet's
        /// encrypted passwords) that may be read until its expiration or explicit deletion.
        /// </summary>
        Secret,

        /// <summary>
        /// Specifies a secure ticket authority (STA) ticket for a gateway launch.
        /// </summary>
        Sta
    }
}
