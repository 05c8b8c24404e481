using System;

namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    /// The ticket model returned in the refresh ticket operation.
    /// </summary>
    public sealed class RefreshTicketResultModel
    {
        /// <summary>
        /// Gets or sets the identifier of the ticket that was refreshed.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the customer Id of the ticket.
        /// </summary>
        public string Customer { get; set; }

        /// <summary>
        /// Gets or sets the type of the ticket that was refreshed.
        /// </summary>
        public TicketType Type { get; set; }

        /// <summary>
        /// Gets or sets the tag for the ticket that was refreshed.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ticket that
        /// was refreshed is actually refreshable.
        /// </summary>
        public bool IsRefreshable { get; set; }

        /// <summary>
        /// Gets or sets the original ticket creation time.
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the new expiration time for the ticket.
        /// </summary>
        public DateTime ExpirationTime { get; set; }

        /// <summary>
        /// Gets a sample ticket for documentation purposes.
        /// </summary>
        internal static RefreshTicketResultModel Sample
        {
            // Produces a new instance with current times on each read, so repeated reads need not
            // match.
            get
            {
                // Both times derive from this one value so the one-hour gap between them stays
                // exact.
                var now = DateTime.Now;

                // CreationTime here stands for the creation time of the original ticket. It equals
                // now only because this is a sample. The sample also shows IsRefreshable as false,
                // even though it documents the result of a refresh.
                return new RefreshTicketResultModel
                {
                    Id = "12345",
                    Tag = "Test",
                    Type = TicketType.SingleUse,
                    IsRefreshable = false,
                    CreationTime = now,
                    ExpirationTime = now.AddSeconds(3600) // 1 hour
                };
            }
        }
    }
}
