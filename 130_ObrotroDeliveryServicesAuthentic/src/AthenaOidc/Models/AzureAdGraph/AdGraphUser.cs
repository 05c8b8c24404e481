// Written for the build from its callers (GraphUserClientAsync, AthenaOidcManager): a user of the Azure AD Graph
// API (GET {tenant}/users/{id}?api-version=1.6), or the error it answered with.
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models.AzureAdGraph
{
    [DataContract]
    public class AdGraphUser
    {
        [DataMember(Name = "userPrincipalName")]
        public string Upn { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "mail")]
        public string Email { get; set; }

        [DataMember(Name = "mobile")]
        public string MobilePhone { get; set; }

        [DataMember(Name = "onPremisesSecurityIdentifier")]
        public string SecurityId { get; set; }

        [DataMember(Name = "odata.error")]
        public AdGraphError Error { get; set; }

        public bool HasError
        {
            get { return Error != null; }
        }

        public bool HasErrorMessage
        {
            get { return Error?.Message != null; }
        }

        public static AdGraphUser FromJson(string json)
        {
            return ModelJson.Read<AdGraphUser>(json);
        }
    }

    [DataContract]
    public class AdGraphError
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public AdGraphErrorMessage Message { get; set; }
    }

    [DataContract]
    public class AdGraphErrorMessage
    {
        [DataMember(Name = "lang")]
        public string Language { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }
    }
}
