/*
 * Read-only view of an app pool's name, account, identity kind and runtime version; IdentityType
 * gives each kind an explicit numeric value.
 */
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    public interface IAppPool
    {
        string Name { get; }
        NTAccount Account { get; }
        IdentityType IdentityType { get; }
        string ManagedRuntimeVersion { get; }
    }

    public enum IdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }
}
