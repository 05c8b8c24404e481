namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;

    /// <summary>
    /// Default provider for the username to query the app resources data with
    /// </summary>
    public interface IUserStringProvider
    {
        /// <summary>
        /// Gets the username of a claims principal
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal</param>
        /// <returns>The username</returns>
        UserData GetUserData(IClaimsPrincipal claimsPrincipal);
    }
}
