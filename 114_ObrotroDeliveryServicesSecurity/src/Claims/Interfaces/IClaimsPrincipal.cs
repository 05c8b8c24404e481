/*
 * Describes an identity that also carries a read-only claim list, a settable impersonation level
 * and an XML form.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Interfaces
{
    using System.Collections.ObjectModel;
    using System.Security.Principal;

    public interface IClaimsPrincipal: IIdentity
    {
        ImpersonationLevel ImpersonationLevel { get; set; }

        ReadOnlyCollection<Claim> Claims { get; }

        string Xml { get; }
    }
}
