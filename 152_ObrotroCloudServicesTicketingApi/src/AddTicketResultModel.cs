using System;

namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    /// The ticket model returned from the 'add ticket' operation.
    /// </summary>
    public sealed class AddTicketResultModel
    {
        /// <summary>
        /// Gets or sets the ID of the ticket that was created.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the customer Id of the ticket.
        /// </summary>
        public string Customer { get; set; }

        /// <summary>
        /// Gets or sets the ticket type that was created.
        /// </summary>
        public TicketType Type { get; set; }

        /// <summary>
        /// Gets or sets the tag associated with the created ticket.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ticket is refreshable.
        /// </summary>
        public bool IsRefreshable { get; set; }

        /// <summary>
        /// Gets or sets the creation time of the ticket.
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the expiration time of the ticket.
        /// </summary>
        public DateTime ExpirationTime { get; set; }

        /// <summary>
        /// Gets a sample model for documentation purposes.
        /// </summary>
        internal static AddTicketResultModel Sample
        {
            // Each read produces a new object stamped with the current time, so two reads of this
            // sample can show different times.
            get
            {
                // The time is captured once so that the creation and expiration times come from
                // the same instant. Their difference is then exactly 3600 seconds, with no drift
                // between two clock reads.
                var now = DateTime.Now;

                // Customer is left unset, so it stays null in the sample. ExpirationTime is
                // CreationTime plus 3600 seconds, which is the Lifetime shown in the matching
                // AddTicketModel sample.
                return new AddTicketResultModel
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
