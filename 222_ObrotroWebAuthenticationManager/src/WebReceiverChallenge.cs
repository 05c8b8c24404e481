using System.Web.Mvc;
using System.Web;

namespace Obrotro.Web.AuthenticationManager
{
    /// <summary>
    /// An Enumerator to indicate challenge type from a Web 2.0 receiver being trusted by a StA service on authentication failure
    /// </summary>
    public enum WebReceiverChallengeType
    {
        /// <summary>
        /// The most common challenge indicating that a receiver just needs to get a new token and the login flow will start again.
        /// Has the Reason "notoken" in the ObrotroWebReceiver-Authenticate.
        /// </summary>
        TokenRequired = 0,

        /// <summary>
        /// The token has expired and we're trying to use it for a non-token provision operation.
        /// Has the Reason "expired" in the ObrotroWebReceiver-Authenticate.
        /// </summary>
        TokenExpired = 1
    }

    /// <summary>
    /// Used as an action result when a token cannot be obtained; it signals the client to sign in
    /// at LocationUrl.
    /// </summary>
    public class WebReceiverChallenge : ActionResult
    {
        /// <summary>
        /// The header to put the challenge in
        /// </summary>
        protected const string WebReceiverChallengeHeader = "ObrotroWebReceiver-Authenticate";

        /// <summary>
        /// Default placeholder used when no LocationUrl is assigned.
        /// </summary>
        private string _locationUrl = "/controller/action";
        /// <summary>
        /// A fully qualified URL like http://server/auth/login.aspx used when returning FORM auth requests
        /// and no locationUrl was available
        /// </summary>
        public string LocationUrl
        {
            get { return _locationUrl; }
            set { this._locationUrl = value; }
        }

        /// <summary>
        /// "none" goes in the header when no reason was set.
        /// </summary>
        private string _reason = "none";
        public string Reason
        {
            get { return _reason; }
            set { this._reason = value; }
        }

        /// <summary>
        /// Writes the web receiver challenge as an OK (200) response carrying the challenge header
        /// </summary>
        public override void ExecuteResult(ControllerContext context)
        {
            HttpResponseBase response = context.HttpContext.Response;

            //Clients which merely hit a web2.0 receiver need to see an HTTP OK (200) rather than a 401
            //for the API to remain being REST-ful, so the challenge is returned in an HTTP Header field
            response.StatusCode = (int)System.Net.HttpStatusCode.OK;
            // Clears any body already buffered so only the JSON marker below is sent.
            response.ClearContent();
            // Values are inserted unescaped, so a quote in Reason or LocationUrl would break the
            // header format. Example: reason="expired", location="/controller/action".
            string warningHeader = string.Format("reason=\"{0}\", location=\"{1}\"", this.Reason, this.LocationUrl);
            response.AddHeader(WebReceiverChallengeHeader, warningHeader);
            // The body is JSON text, but the content type is still set to text/plain.
            response.ContentType = "text/plain";

            //This is what the Web2.0 client expects to see on a ObrotroWebReceiver-Authenticate challenge
            response.Write("{\"unauthorized\": true}");
        }
    }
}
