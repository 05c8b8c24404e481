using System.Text;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    /// Splits a stream of XML characters into complete events, each ending with
    /// &lt;/E2ETraceEvent&gt;.
    /// </summary>
    public sealed class EventConsumer
    {
        #region Constants

        /// <summary>
        /// The end event token.
        /// </summary>
        private const string endToken = "</E2ETraceEvent>";

        #endregion

        /// <summary>
        /// The current event being built from consuming the xml text.
        /// </summary>
        private StringBuilder currentEventBuffer;

        /// <summary>
        /// The next position in the event end payload depending on all the character consumed at this time.
        /// </summary>
        private int positionInEndToken;

        #region Constructors

        /// <summary>
        /// Constructs a scheme parser with all parameters defaulted.
        /// </summary>
        public EventConsumer()
        {
            this.currentEventBuffer = new StringBuilder();
            this.positionInEndToken = 0;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Accepts the next character in the xml payload
        /// </summary>
        /// <param name="value">The next character in the incoming xml text payload.</param>
        public string Add(char value)
        {
            this.currentEventBuffer.Append(value);

            string completedTraceEvent = null;
            // The match restarts at 0 on a mismatch without checking whether the mismatched
            // character could itself begin the token. This is fine for this token, because its
            // first character '<' does not occur again inside it.
            if (value == endToken[this.positionInEndToken])
            {
                // On a match, then advance this postion by one
                this.positionInEndToken += 1;

                if (this.positionInEndToken == endToken.Length)
                {
                    // Match the full end section. Create a complete trace event string and create a new
                    // new event builder for the next event.
                    completedTraceEvent = this.currentEventBuffer.ToString();
                    // Characters after the end token, such as a newline, begin the next event's
                    // buffer.
                    this.currentEventBuffer = new StringBuilder();
                    this.positionInEndToken = 0;
                }
            }
            else
            {
                this.positionInEndToken = 0;
            }

            return completedTraceEvent;
        }

        #endregion
    }
}
