// Written for the build from its callers (AthenaTokenClientAsync, AthenaOidcManager): the token endpoint's answer
// to an authorization code (OpenID Connect code flow).
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models
{
    /// <summary>
    /// The tokens an authorization code was redeemed for.
    /// </summary>
    [DataContract]
    public class AthenaToken
    {
        /// <summary>
        /// The signed identity token (a JWT).
        /// </summary>
        [DataMember(Name = "id_token")]
        public string IdToken { get; set; }

        /// <summary>
        /// The access token for the user info endpoint.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Deserialize a JSON string into an <see cref="AthenaToken"/>.
        /// </summary>
        public static AthenaToken FromJson(string json)
        {
            return ModelJson.Read<AthenaToken>(json);
        }
    }
}
