/*
 * Plain exception type, created empty or with a message wrapping an inner exception.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
    public class ClaimsPrincipalXmlException : Exception
    {
        public ClaimsPrincipalXmlException() { }

        public ClaimsPrincipalXmlException(string message, Exception inner) : base(message, inner) { }
    }
}
