// Written for the build from its callers (CloudOidcRelyingPartyController, AthenaOidcManager), as 275's SamlWebViewResult
// packs the SAML answer: the authorization code and the redirect address it was sent to, handed back through the web view.
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models
{
    [DataContract]
    public class AthenaWebViewResult
    {
        /// <summary>
        /// The authorization code.
        /// </summary>
        [DataMember(Name = "code")]
        public string Code { get; set; }

        /// <summary>
        /// The redirect address the code was returned to (and must be redeemed with).
        /// </summary>
        [DataMember(Name = "redirect_uri")]
        public string RedirectUrl { get; set; }

        /// <summary>
        /// The result as compressed JSON, in web-safe Base64.
        /// </summary>
        public string ToWebViewResult()
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(AthenaWebViewResult)).WriteObject(stream, this);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray()).Compress().ToWebsafeBase64(true);
            }
        }

        /// <summary>
        /// Reads a result made by <see cref="ToWebViewResult"/>; blank input gives null.
        /// </summary>
        public static AthenaWebViewResult FromWebViewResult(string result)
        {
            if (string.IsNullOrWhiteSpace(result))
            {
                return null;
            }

            return ModelJson.Read<AthenaWebViewResult>(result.FromWebsafeBase64().Decompress());
        }
    }
}
