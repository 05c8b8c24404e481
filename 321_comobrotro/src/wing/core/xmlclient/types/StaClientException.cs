using System;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// Thrown when no Secure Ticket Authority of a gateway answered a ticket request.
    /// </summary>
    public class StaClientException : Exception
    {
        public StaClientException(string message, Exception cause) : base(message, cause)
        {
        }
    }
}
