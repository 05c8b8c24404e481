using System;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Exceptions
{
    /// <summary>
    /// Exception type for Kerberos sign-on errors, with the three standard constructors.
    /// </summary>
    public class KerberosAuthenticationException : Exception
    {
        public KerberosAuthenticationException() { }
        public KerberosAuthenticationException(string message) : base(message) { }
        public KerberosAuthenticationException(string message, Exception inner) : base(message, inner) { }
    }
}
