/*
 * Exception type for explicit-authentication failures; Authenticate maps it to Failed, and the
 * change-password methods wrap other errors in it.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    public class ExplicitAuthenticationException : Exception
    {
        public ExplicitAuthenticationException()
        {
        }

        public ExplicitAuthenticationException(String message)
            : base(message)
        {
        }

        public ExplicitAuthenticationException(String message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
