using System;
using System.Net;
using Obrotro.DeliveryServicesClients.AppController.RequestHandler;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.AppController
{
    /// <summary>
    /// Represents a client allowing interaction with the Obrotro StoreFront App Controller Service. 
    /// </summary>
    public class AppControllerClient
    {
        /// <summary>
        /// Set once by a constructor; a custom handler passed as null is stored as is and fails on
        /// the first PreLaunch.
        /// </summary>
        private IAppControllerRequestHandler RequestHandler { get; set; }

        /// <summary>
        /// Creates a new instance of the App Controller Client.
        /// </summary>
        public AppControllerClient()
        {
            this.RequestHandler = new AppControllerHttpRequestHandler();
        }

        /// <summary>
        /// Creates a new instance of the App Controller Client with the specified custom request handler.
        /// </summary>
        /// <param name="customHandler">The request handler.</param>
        public AppControllerClient(IAppControllerRequestHandler customHandler)
        {
            this.RequestHandler = customHandler;
        }

        /// <summary>
        /// Method to perform the app controller PreLaunch call
        /// </summary>
        /// <param name="serviceUrl">service url of the app controller service</param>
        /// <param name="token">authorization token provided by the Authentication service</param>
        /// <param name="contentUrl">The launch url of the application</param>
        /// <param name="challenge">Obrotro authentication challenge</param>
        /// <returns>
        /// PreLaunch result url
        /// </returns>
        public string PreLaunch(string serviceUrl, string token, string contentUrl, out ObneZoChallenge challenge)
        {
            // The out parameter must be assigned on every path, including when the request throws.
            challenge = null;
            WebResponseWrapper response;
            try
            {
                response = this.RequestHandler.PreLaunch(serviceUrl, token, contentUrl);
            }
            catch (WebException e)
            {
                if (ObneZoChallenge.IsObneZoChallenge(e))
                {
                    // The challenge is built against the service address, so the caller can
                    // authenticate against that service and retry; a malformed serviceUrl throws
                    // UriFormatException here.
                    challenge = ObneZoChallenge.Parse(e, new Uri(serviceUrl));

                    // A null result always comes with a non-null challenge; a successful call
                    // always leaves challenge null.
                    return null;
                }

                // Any web failure that is not an authentication challenge reaches the caller
                // unchanged, with its original stack trace.
                throw;
            }

            return response.Contents;
        }
    }
}
