using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    /// Specifies the ticket model used when createing a ticket.
    /// </summary>
    public sealed class AddTicketModel
    {
        /// <summary>
        /// Gets or sets the ticket ID. If not specified, the service
        /// will generate a new random ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the type of the ticket.
        /// </summary>
        public TicketType Type { get; set; }

        /// <summary>
        /// Gets or sets a user-supplied tag, which can be useful for identifying tickets.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Gets or sets the maximum amount of time (in seconds) that the ticket should be 
        /// valid.
        /// </summary>
        public int Lifetime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the ticket can be
        /// refreshed using the 'refresh' operation.
        /// </summary>
        public bool IsRefreshable { get; set; }

        /// <summary>
        /// Gets or sets additional data items to associate with the ticket.
        /// </summary>
        public IEnumerable<TicketDataItemModel> DataItems { get; set; }

        /// <summary>
        /// Gets a sample model that can be used for documentation purposes.
        /// </summary>
        internal static AddTicketModel Sample
        {
            // Builds a fresh instance on every read, so a caller that mutates the sample cannot
            // affect later documentation output.
            get
            {
                // The sample ticket is single-use, not refreshable, and lasts 3600 seconds (60 ×
                // 60 = one hour). It carries one data item, so the documented request shows a
                // populated DataItems array rather than a null one.
                return new AddTicketModel
                {
                    Id = "12345",
                    Tag = "Test",
                    Type = TicketType.SingleUse,
                    IsRefreshable = false,
                    Lifetime = 3600, // 1 hour.

                    DataItems = new[]
                    {
                        TicketDataItemModel.Sample
                    }
                };
            }
        }
    }
}
