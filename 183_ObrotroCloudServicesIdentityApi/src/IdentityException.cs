using System;
using System.Net;
using System.Runtime.Serialization;
using Obrotro.CloudServices.Identity.Api.Properties;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Describes exceptions thrown by the Identity service client.
    /// </summary>
    [Serializable]
    public class IdentityException : Exception
    {
        /// <summary>
        /// Constructs a new instance of the <see cref="IdentityException"/> class.
        /// </summary>
        /// <param name="message"> Describes the error that occurred. </param>
        /// <param name="detail">The details associated with the exception.</param>
        /// <param name="statusCode">The HTTP status code.</param>
        /// <param name="innerExc">Information about the actual error, if applicable.</param>
        public IdentityException(string message, string detail, HttpStatusCode? statusCode, Exception innerExc = null) : base(message, innerExc)
        {
            // Detail and status code are set only here and by deserialization; the setters are
            // private.
            Detail = detail;
            StatusCode = statusCode;
        }

        /// <summary>
        /// Constructs an instance of the <see cref="IdentityException"/> class.
        /// </summary>
        /// <param name="info"><see cref="SerializationInfo"/></param>
        /// <param name="context"><see cref="StreamingContext"/></param>
        protected IdentityException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The status code was stored as an int, so it is read back as one and cast; a null
            // status cannot survive this round trip.
            Detail = info.GetString(nameof(Detail));
            StatusCode = (HttpStatusCode)info.GetInt32(nameof(StatusCode));
        }

        /// <inheritdoc/>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(Detail), Detail);
            // The nullable status code is stored as an int so the serialized form holds a plain
            // number; the names written here must match the ones read back in the serialization
            // constructor.
            info.AddValue(nameof(StatusCode), StatusCode, typeof(int));
        }

        /// <summary>
        /// Detailed explanation for the error condition.
        /// </summary>
        public string Detail { get; private set; }

        /// <summary>
        /// The HTTP status code in the response.
        /// </summary>
        public HttpStatusCode? StatusCode { get; private set; }
    }
}
