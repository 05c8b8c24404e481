/*
 * Exception for a TLS trust or secure channel failure; it carries only a message.
 */
using System;

namespace Obrotro.StoreFront.RoamingSta
{
    public class CertificateTrustException : Exception
    {
        public CertificateTrustException(string message) : base(message)
        {
        }
    }
}
