/*
 * Serves a POST that gives an authenticated cloud customer CAS event hub details, returned as an
 * XML RequestCasTicketResponse. The request passes ordered gates: an Athena subject claim, a
 * resolvable ICloudCustomer, a CAS base URL, and the "StorefrontCasTickets" feature canary. It
 * then builds an OIDC token from the caller's claims. After that, the ICasServiceClient registered
 * by the startup module is resolved and asked for enablement data at the customer's base URL. The
 * CAS status code becomes the HTTP status of the reply, and any exception in that stage becomes a
 * 500.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;
using Obrotro.DeliveryServices.Features.CloudStore.Contract.Messages;
using Obrotro.DeliveryServices.Features.CloudStore.Service.Helpers;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Claims;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Features.CloudStore.Service.Controllers
{
#pragma warning disable 1591

    /// <summary>
    /// RequestContentType comes from IRequestContentTypeHolder; nothing in this controller reads
    /// it.
    /// </summary>
    public class CasTicketController : BaseMvcController, IRequestContentTypeHolder
    {
        private readonly Diagnostics.Tracer tracer = CloudStoreTracer.Tracer;

        public string RequestContentType { get; set; }

        [AcceptVerbs(HttpVerbs.Post)]
        [ClaimsAuthRequiredAttribute]
        [ControllerExceptionHandlerAttribute]
        public async Task<ActionResult> RequestTicket()
        {
            // Takes the value of the first claim that AthenaSubjectClaim.IsAthenaSubjectClaim
            // accepts; the value is only checked for presence and not used after this.
            var athenaCustomerSubject =
                ClaimsPrincipal.Claims.FirstOrDefault(AthenaSubjectClaim.IsAthenaSubjectClaim)?.Value;
            if (athenaCustomerSubject == null)
            {
                tracer.WriteError("No athena customer subject claim for request.");
                return BadRequestResult("STF_NO_ATHENA_SUBJECT_CLAIM");
            }

            // Resolves the per-customer configuration; a null result means the caller is not a
            // cloud customer.
            var usersCloudCustomerConfiguration = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            if (usersCloudCustomerConfiguration == null)
            {
                tracer.WriteError("Authenticated customer is not a cloud customer.");
                return BadRequestResult("STF_NO_CLOUD_CUSTOMER");
            }

            // A missing base URL and a disabled canary both give a bare 404 with no XML body. This
            // hides the endpoint, matching CloudStoreEndpointFilter, which drops the route under
            // the same two conditions.
            if (string.IsNullOrEmpty(usersCloudCustomerConfiguration.CasServiceBaseUrl))
            {
                tracer.WriteError("No Obrotro Analytics back-end service URL. Treating as not found.");
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }

            // The canary match ignores case, so "storefrontcastickets" also enables the feature.
            if (!usersCloudCustomerConfiguration.FeatureCanaries.Contains("StorefrontCasTickets",
                StringComparer.OrdinalIgnoreCase))
            {
                tracer.WriteError("Call to ticket/cas endpoint was attempted while feature is disabled. Treating as not found.");
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }

            // Generate the (synthetic) OIDC token.

            var oidc = ClaimsPrincipal.ToOidcToken(AuthenticationToken.Owner, "dummy");
            // The token is only checked for null; it is not passed to the CAS client.
            if (oidc == null)
            {
                tracer.WriteError("Customer could not be converted to token.");
                return BadRequestResult("STF_NO_OIDC_TOKEN");
            }

            // Only the CAS call and the building of the response sit inside this try. A failure in
            // the gates above is not caught here.
            try
            {
                var casClient = ServiceLocation.GetInstance<ICasServiceClient>();

                tracer.WriteInformation("Customer {0} has requested a CAS token.", usersCloudCustomerConfiguration.ObrotroCloudCustomerId);

                var requestParams = new CcCasTicketParams();
                // Sends an empty CcCasTicketParams; the customer's identity is not added to it
                // here.
                var casResponse = await casClient.GetEnablementConfigurationDataAsync(usersCloudCustomerConfiguration.CasServiceBaseUrl, requestParams);

                RequestCasTicketResponse response;
                // Only an exact 200 counts as success; any other code, such as 201, takes the
                // error branch.
                if (casResponse.CasStatusCode == HttpStatusCode.OK)
                {
                    tracer.WriteInformation("Successfully providing CAS token for customer {0}.", usersCloudCustomerConfiguration.ObrotroCloudCustomerId);
                    response = new RequestCasTicketResponse
                    {
                        Status = RequestCasTicketResponse.TicketStatus.Ok,
                        CustomerId = casResponse.EnablementConfiguration.CwcCustomerId,
                        EventHubToken = casResponse.EnablementConfiguration.EventHubToken,
                        EventHubEndpoint = casResponse.EnablementConfiguration.EventHubEndpoint,
                        Expiry = casResponse.EnablementConfiguration.EventHubExpiry
                    };
                }
                else
                {
                    tracer.WriteError("Failed to provide CAS token for customer {0}. Result code from CAS: {1}.", usersCloudCustomerConfiguration.ObrotroCloudCustomerId, casResponse.CasStatusCode);
                    response = new RequestCasTicketResponse
                    {
                        Status = RequestCasTicketResponse.TicketStatus.Error,
                        ErrorId = "STF_CAS_BACKEND_FAILURE",
                        ErrorMessage = casResponse.EnablementError?.ErrorMessage,
                        CasErrorCode = casResponse.EnablementError?.ErrorCode
                    };
                }

                // The reply's HTTP status mirrors CAS. For example, if CAS returns 403, the client
                // gets 403 with Status Error and ErrorId "STF_CAS_BACKEND_FAILURE".
                return new XmlResult
                {
                    Data = response,
                    ContentType = RequestCasTicketResponse.ContentType,
                    StatusCode = casResponse.CasStatusCode
                };
            }
            catch (Exception exception)
            {
                // Both traces and logs the failure, then returns a bare 500 with no XML body.
                tracer.WriteError("Exception processing CAS ticket request: {0}", exception);
                CloudStoreLogger.PerformOperationFailed(exception);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Builds the XML error reply used by the gates that return 400. Only Status and ErrorId
        /// are set, so fields such as ErrorMessage stay unset.
        /// </summary>
        private ActionResult BadRequestResult(string errorId)
        {
            var response = new RequestCasTicketResponse
            {
                Status = RequestCasTicketResponse.TicketStatus.Error,
                ErrorId = errorId,
            };

            return new XmlResult
            {
                ContentType = RequestCasTicketResponse.ContentType,
                StatusCode = HttpStatusCode.BadRequest,
                Data = response
            };
        }
    }
}

#pragma warning restore 1591
