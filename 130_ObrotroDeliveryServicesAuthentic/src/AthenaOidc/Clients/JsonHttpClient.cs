using System.Net.Http;
using System.Net.Http.Headers;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Clients
{
    /// <summary>
    /// Defines an http client that sends and receives Json data.
    /// </summary>
    public class JsonHttpClient : System.IDisposable
    {
        #region Construction

        /// <summary>
        /// Default Constructor
        /// </summary>
        public JsonHttpClient()
        {
            // Each instance owns one HttpClient, released by Dispose. After that the property is
            // null and the subclass methods throw InvalidOperationException. The Accept header
            // asks the server for JSON on every request.
            HttpClient = new HttpClient();
            // Setup to receive Json
            HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Returns the HttpClient that will issue a request for a Json Web Key Set.
        /// </summary>
        protected HttpClient HttpClient { get; private set; }

        /// <summary>
        /// Set a Bearer Authorization on an Http Request.
        /// </summary>
        protected void SetBearerAuthorization(string bearerToken)
        {
            // After Dispose, HttpClient is null and calling this throws InvalidOperationException.
            if (HttpClient == null)
            {
                throw new System.InvalidOperationException();
            }
            // The header stays on every later request from this instance until it is replaced.
            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
        }

        /// <summary>
        /// Creates a basic authentication header.
        /// </summary>
        protected static AuthenticationHeaderValue CreateBasicAuthenticationHeader(string user, string password)
        {
            // ASCII turns non-ASCII characters into '?'. Example: user "a" and password "b" give
            // "a:b", which is sent as "Basic YTpi".
            var authenticationBytes = System.Text.Encoding.ASCII.GetBytes(string.Format("{0}:{1}", user, password));
            return new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(authenticationBytes));
        }
        
        /// <summary>
        /// Dispose the client
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Defines a virtual pattern for disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup happens here, so there is nothing to do on the finalizer path.
            if (!disposing) return;
            if (HttpClient == null)
            {
                return;
            }
            HttpClient.Dispose();
            // Setting the field to null marks the instance as disposed and makes a second Dispose
            // a no-op.
            HttpClient = null;
        }
        #endregion
    }
}
