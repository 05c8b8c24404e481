// Written for the build from its callers (GraphUserClientAsync, AthenaOidcManager): a user of the Microsoft Graph
// API (GET /v1.0/users/{id}), or the error it answered with.
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models.MicrosoftGraph
{
    [DataContract]
    public class GraphUser
    {
        [DataMember(Name = "userPrincipalName")]
        public string Upn { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "mail")]
        public string Email { get; set; }

        [DataMember(Name = "mobilePhone")]
        public string MobilePhone { get; set; }

        [DataMember(Name = "error")]
        public GraphError Error { get; set; }

        public bool HasError
        {
            get { return Error != null; }
        }

        public static GraphUser FromJson(string json)
        {
            return ModelJson.Read<GraphUser>(json);
        }
    }

    [DataContract]
    public class GraphError
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
