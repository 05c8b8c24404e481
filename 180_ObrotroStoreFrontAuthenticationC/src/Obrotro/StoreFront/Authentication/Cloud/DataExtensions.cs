using System.Linq;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.StoreFront.Authentication.Cloud
{
    /// <summary>
    /// Helper methods for getting the cloud authentication settings of an authentication service
    /// </summary>
    public static class DataExtensions
    {
        /// <summary>
        /// Returns the first cloud authentication model among the service's settings, or null when
        /// none is configured; callers that dereference the result directly will throw
        /// NullReferenceException in that case.
        /// </summary>
        public static CloudAuthenticationModel GetCloudAuthenticationSettings(this AuthenticationService authenticationService)
        {
            return authenticationService.AuthenticationSettings.Values.OfType<CloudAuthenticationModel>().FirstOrDefault();
        }
    }
}
