using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.AppController.RequestHandler
{
    /// <summary>
    /// Handles an App Controller web request.
    /// </summary>
    public class AppControllerHttpRequestHandler : IAppControllerRequestHandler
    {
        /// <summary>
        /// The service is asked for a plain-text reply, which is returned to the caller as the
        /// result.
        /// </summary>
        private const string CONTENT_TYPE = "text/plain";

        /// <summary>
        /// Method to perform the app controller PreLaunch call
        /// </summary>
        /// <param name="url">Url of the app controller service</param>
        /// <param name="token">authorization token provided by the Authentication service</param>
        /// <param name="contentUrl">The launch url of the application</param>
        /// <returns>
        /// PreLaunch result url
        /// </returns>
        public WebResponseWrapper PreLaunch(string url, string token, string contentUrl)
        {
                // The launch address is sent as the plain-text POST body, with the token passed
                // alongside it, not in the URL.
                var result = HttpHelpers.ReceiveResponse(url, token,
                                                                new HttpRequestParameters()
                                                                {
                                                                    Method = "POST",
                                                                    Accept = CONTENT_TYPE,
                                                                    ContentType = "text/plain; charset=utf-8"
                 }, contentUrl, null, true);
                return result;
        }
    }
}
