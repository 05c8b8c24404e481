/*
 * Exception that carries only a caller-supplied message about certificate validation.
 */
using System;
using System.Net.Http;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Exceptions
{
    public class HttpClientCertificateValidationException : Exception
    {
        public HttpClientCertificateValidationException(string message)
            : base(message)
        {
        }
    }
}
