using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Use Claims Principal as-is i.e. always override SF logic to take SID from claims
    /// </summary>
    public class PrincipalNameUserStringProvider : IUserStringProvider
    {
        /// <summary>
        /// The principal name alone is the user key, with no alternate ID, so favourites stored
        /// under a SID are not found through this provider.
        /// </summary>
        public UserData GetUserData(IClaimsPrincipal claimsPrincipal)
        {
            if (claimsPrincipal == null)
            {
                throw new ArgumentNullException("claimsPrincipal");
            }

            return new UserData(claimsPrincipal.Name, null, null);
        }
    }
}
