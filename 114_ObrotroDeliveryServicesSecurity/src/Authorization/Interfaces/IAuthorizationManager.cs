namespace Obrotro.DeliveryServices.Security.Authorization.Interfaces
{
    using System.Collections.Generic;
    using System.IdentityModel.Claims;

    /// <summary>
    /// Role based authorization: DemandRole throws a SecurityException when the caller is not in the role.
    /// </summary>
    public interface IAuthorizationManager
    {
        IList<IRoleDefinition> Roles { get; }

        void DemandRole(string roleName, IEnumerable<ClaimSet> claimSets);
    }
}
