namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    /// Represents a ticket data item. A ticket can hold any number of name/value pairs,
    /// which must be non-null.
    /// </summary>
    public sealed class TicketDataItemModel
    {
        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the item.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets sample data for documentation purposes.
        /// </summary>
        internal static TicketDataItemModel Sample
        {
            // A new instance is returned on each read. The other samples embed it in their
            // DataItems arrays, so a shared object could be altered through one of them.
            get
            {
                // Both Name and Value are set because the type summary requires data item values
                // to be non-null.
                return new TicketDataItemModel()
                {
                    Name = "Client",
                    Value = "TestClient"
                };
            }
        }
    }
}
