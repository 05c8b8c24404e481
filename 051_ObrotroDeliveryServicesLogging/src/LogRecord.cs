using System;

namespace Obrotro.DeliveryServices.Logging
{
    /// <summary>
    /// A single log record
    /// </summary>
    public class LogRecord
    {
        /// <summary>
        /// Gets or sets the id of the item's category
        /// </summary>
        /// <value>The category id.</value>
        public ushort CategoryId { get; set; }

        /// <summary>
        /// Gets or sets the id of the item
        /// </summary>
        /// <value>The event id.</value>
        public ushort EventId { get; set; }

        /// <summary>
        /// Gets or sets the message associated with this event.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the number of this messages that have been logged
        /// </summary>
        /// <value>The message counter.</value>
        public int MessageCounter { get; set; }

        /// <summary>
        /// Gets or sets the supression counter.
        /// </summary>
        /// <value>
        /// The supression counter.
        /// </value>
        public int SupressionCounter { get; set; }

        /// <summary>
        /// Gets or sets the time of the olders message.
        /// </summary>
        /// <value>The oldest message time.</value>
        public DateTime OldestMessageTime { get; set; }
    }
}
