using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.Logging
{
    /// <summary>
    /// A generic collection that wraps a List, and allows adding to the list
    /// directly from an IEnumerable
    /// </summary>
    public class LogConsumerCollection
        : List<ILogConsumer>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogConsumerCollection"/> class.
        /// </summary>
        /// <param name="consumers">The consumers.</param>
        public LogConsumerCollection(IEnumerable<ILogConsumer> consumers)
        {
            // The base List constructor has already run, so AddRange enumerates the sequence once
            // here; a null sequence throws ArgumentNullException from AddRange.
            this.AddRange(consumers);
        }
    }
}
