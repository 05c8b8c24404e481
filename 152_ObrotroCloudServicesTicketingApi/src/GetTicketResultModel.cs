using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    /// The ticket model returned from the 'get ticket' operation.
    /// </summary>
    public sealed class GetTicketResultModel
    {
        /// <summary>
        /// Gets or sets the ID of the ticket to retrieve.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the customer Id of the ticket.
        /// </summary>
        public string Customer { get; set; }

        /// <summary>
        /// Gets or sets the type of the ticket.
        /// </summary>
        public TicketType Type { get; set; }

        /// <summary>
        /// Gets or sets the ticket tag.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this ticket is refreshable.
        /// </summary>
        public bool IsRefreshable { get; set; }

        /// <summary>
        /// Gets or sets the ticket creation time.
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the ticket expiration time.
        /// </summary>
        public DateTime ExpirationTime { get; set; }

        /// <summary>
        /// Gets or sets a collection of additional data items for the ticket.
        /// </summary>
        public IEnumerable<TicketDataItemModel> DataItems { get; set; }

        /// <summary>
        /// Gets a sample ticket for documentation purposes.
        /// </summary>
        internal static GetTicketResultModel Sample
        {
            // Returns a new object on every read, so the times shown reflect the moment the
            // documentation is generated.
            get
            {
                // A single clock read ensures ExpirationTime minus CreationTime is exactly one
                // hour. For example, 10:00:00 produces 11:00:00.
                var now = DateTime.Now;

                // This sample mirrors the AddTicketModel sample: the same ID, tag, type, refresh
                // flag and single data item. A documented get therefore returns what the
                // documented add created. Customer is left null.
                return new GetTicketResultModel
                {
                    Id = "12345",
                    Tag = "Test",
                    Type = TicketType.SingleUse,
                    IsRefreshable = false,
                    CreationTime = now,
                    ExpirationTime = now.AddSeconds(3600), // 1 hour
                    DataItems = new[]
                    {
                        TicketDataItemModel.Sample
                    }
                };
            }
        }
    }
}
