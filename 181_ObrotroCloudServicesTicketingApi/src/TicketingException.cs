using System;
using System.Net;
using System.Runtime.Serialization;

namespace Obrotro.CloudServices.Ticketing.Api
{
    /// <summary>
    ///     Represents an exception for a failed http request for tickets.
    /// </summary>
    [Serializable]
    public class TicketingException : Exception
    {
        /// <summary>
        ///     Constructs an instance of <see cref="TicketingException" />.
        /// </summary>
        /// <param name="message">The value of the message of the request failure.</param>
        /// <param name="detail">The error message detail.</param>
        /// <param name="statusCode">The HTTP status code.</param>
        /// <param name="innerException">The inner exception causing the exception.</param>
        public TicketingException(String message, String detail, HttpStatusCode? statusCode, Exception innerException)
            : base(message, innerException)
        {
            // Detail may be null or empty when the failed response had no body.
            Detail = detail;
            // StatusCode is nullable, so callers can raise this exception without an HTTP status.
            StatusCode = statusCode;
        }

        /// <summary>
        ///     Constructs an instance of <see cref="TicketingException" />, used during serialization.
        /// </summary>
        protected TicketingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Detail = info.GetString("Detail");
            // The status is read back as an Int32 under the same key that GetObjectData writes, so
            // the two names must stay in step.
            StatusCode = (HttpStatusCode?)info.GetInt32("StatusCode");
        }

        /// <summary>
        ///     Gets the error message detail.
        /// </summary>
        public String Detail { get; private set; }

        /// <summary>
        ///     Gets the http status code.
        /// </summary>
        public HttpStatusCode? StatusCode { get; private set; }

        /// <summary>
        ///     Populates a <see cref="SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (<see cref="StreamingContext"/>) for this serialization.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data, such as the message and inner exception, is written first, and the
            // two extra values are added alongside it.
            base.GetObjectData(info, context);

            info.AddValue("Detail", Detail);
            // The nullable status is stored as an Int32 so that the deserializing constructor can
            // read it with GetInt32.
            info.AddValue("StatusCode", StatusCode, Type.GetType("System.Int32"));
        }
    }
}
