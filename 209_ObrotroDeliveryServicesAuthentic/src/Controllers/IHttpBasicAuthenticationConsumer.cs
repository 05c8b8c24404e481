/*
 * Contract through which the HTTP Basic filter passes the IIS-authenticated Windows identity and
 * credential to a controller.
 */
using Obrotro.DeliveryServices.Authentication.HttpBasic.Attributes;

namespace Obrotro.DeliveryServices.Authentication.HttpBasic.Controllers
{
    public interface IHttpBasicAuthenticationConsumer
    {
        System.Security.Principal.WindowsIdentity RequestUserIdentity { get; set; }

        Credential UserCredential { get; set; }
    }
}
