// Written for the build from its callers (AthenaUserInfoClientAsync, AthenaOidcManager): the user info endpoint's
// answer, with the user's profiles at the identity providers behind Athena (Azure AD among them).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models
{
    /// <summary>
    /// The user info of an Athena user.
    /// </summary>
    [DataContract]
    public class AthenaUserInfo
    {
        /// <summary>
        /// The user's profiles, one for each identity provider.
        /// </summary>
        [DataMember(Name = "profiles")]
        public List<AthenaProfile> Profiles { get; set; }

        /// <summary>
        /// Deserialize a JSON string into an <see cref="AthenaUserInfo"/>.
        /// </summary>
        public static AthenaUserInfo FromJson(string json)
        {
            return ModelJson.Read<AthenaUserInfo>(json);
        }
    }

    /// <summary>
    /// A profile of the user at one identity provider.
    /// </summary>
    [DataContract]
    public class AthenaProfile
    {
        /// <summary>
        /// The identity provider ("azuread" for Azure Active Directory).
        /// </summary>
        [DataMember(Name = "provider")]
        public string Provider { get; set; }

        /// <summary>
        /// The provider's token for the user.
        /// </summary>
        [DataMember(Name = "external_token")]
        public AthenaExternalToken ExternalToken { get; set; }
    }

    /// <summary>
    /// The identity provider's token: the user's object and tenant ids and an access token (version 1), or an access
    /// token for each resource (version 2).
    /// </summary>
    [DataContract]
    public class AthenaExternalToken
    {
        /// <summary>
        /// The resource name of the Microsoft Graph API.
        /// </summary>
        public const string MsGraphResource = "https://graph.microsoft.com";

        /// <summary>
        /// The resource name of the Azure AD Graph API.
        /// </summary>
        public const string AzureAdGraphResource = "https://graph.windows.net";

        [DataMember(Name = "oid")]
        public string ObjectId { get; set; }

        [DataMember(Name = "tid")]
        public string TenantId { get; set; }

        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "resource_tokens")]
        public List<AthenaResourceToken> ResourceTokens { get; set; }

        /// <summary>
        /// The access token for the Microsoft Graph API, or null.
        /// </summary>
        public AthenaResourceToken MsGraphResourceToken()
        {
            return FindResourceToken(MsGraphResource);
        }

        /// <summary>
        /// The access token for the Azure AD Graph API, or null.
        /// </summary>
        public AthenaResourceToken AzureAdGraphResourceToken()
        {
            return FindResourceToken(AzureAdGraphResource);
        }

        AthenaResourceToken FindResourceToken(string resource)
        {
            return ResourceTokens?.FirstOrDefault(t => t != null && !string.IsNullOrWhiteSpace(t.AccessToken)
                && resource.Equals(t.Resource?.TrimEnd('/'), System.StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// An access token for one resource.
    /// </summary>
    [DataContract]
    public class AthenaResourceToken
    {
        [DataMember(Name = "resource")]
        public string Resource { get; set; }

        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }
    }
}
