/*
 * Lets the authenticator receive its tracer from the code that creates it.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics
{
    public interface IAuthenticationTracerHolder
    {
        Tracer AuthenticationTracer { get; set; }
    }
}
