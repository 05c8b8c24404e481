using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.AppController.RequestHandler
{
    /// <summary>
    /// Defines an interface for supporting custom request handling.
    /// </summary>
    public interface IAppControllerRequestHandler
    {
        /// <summary>
        /// Method to perform the app controller PreLaunch call
        /// </summary>
        /// <param name="url">Url of the app controller service</param>
        /// <param name="token">authorization token provided by the Authentication service</param>
        /// <param name="contentUrl">The launch url of the application</param>
        /// <returns>
        /// PreLaunch result url
        /// </returns>
        WebResponseWrapper PreLaunch(string url, string token, string contentUrl);
    }
}
