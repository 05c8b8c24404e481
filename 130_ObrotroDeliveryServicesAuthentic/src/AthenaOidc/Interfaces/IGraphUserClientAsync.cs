/*
 * Contract for looking up a user by id with an access token, through separate calls returning
 * Microsoft Graph and Azure AD Graph user models; the Azure AD call also takes a tenant id.
 */
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models.AzureAdGraph;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models.MicrosoftGraph;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces
{
    public interface IGraphUserClientAsync
    {
        Task<GraphUser> GetUser(string userId, string accessToken);
        Task<AdGraphUser> AdGetUser(string userId, string tenantId, string accessToken);
    }
}
