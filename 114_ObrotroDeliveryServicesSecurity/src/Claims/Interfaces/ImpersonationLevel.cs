/*
 * Lists impersonation levels; None comes first, so it is the enum's default value of zero.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Interfaces
{
    public enum ImpersonationLevel
    {
        None,
        Anonymous,
        Delegation,
        Impersonation,
        Identify,
        PrimaryIdentity,
        Query
    }
}
