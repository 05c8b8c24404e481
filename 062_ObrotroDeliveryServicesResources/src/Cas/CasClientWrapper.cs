/*
 * Builds a CAS ticket request from the configured customer id and store URL, the device id and the
 * caller's identity claims, and sends it through the ICasServiceClient resolved from the service
 * locator. The enablement result becomes a RequestCasTicketResponse. An OK status gives a success
 * response carrying the event hub token, endpoint, expiry and customer id, and any other status
 * gives an error response with the CAS error message and code. All configuration is read from
 * CasConfigurationManager.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas.Messages;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.ServiceLocator;
using System;
using System.IdentityModel;
using System.Net;
using System.Security.Principal;
using System.Threading.Tasks;


namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas
{
    /// <summary>
    /// Holds no state, so a new instance per call, as the onboarding wrapper creates, behaves the
    /// same as a shared one.
    /// </summary>
    public class CasClientWrapper
    {
        /// <summary>
        ///     Obtains the CAS ticket along with the subsequent CAS parameters. It also provides information on errors, if any.
        /// </summary>
        /// <param name="deviceId">Device Identifier aka Device Name.</param>
        /// <param name="tracer">Tracer instance from Webservice controller.</param>
        /// <param name="claimsPrincipal">Identity of the authenticated user.</param>
        /// <returns> <see cref="RequestCasTicketResponse"/></returns>
        /// <exception cref="ArgumentNullException">
        ///     Thrown when <paramref name="deviceId" /> is <see langword="null" /> or
        ///     <paramref name="claimsPrincipal" /> is <see langword="null" />
        /// </exception>
        public async Task<RequestCasTicketResponse> ObtainCasTicketAsync(string deviceId, 
                                                                         Tracer tracer, 
                                                                         IClaimsPrincipal claimsPrincipal)
        {
            // Throw Bad Request exception to avoid going into CAS error flow, since CAS isn't enabled on this middletier.
            if (!CasConfigurationManager.IsCasEnabled)
            {
                // The enablement check runs before the argument checks, so with CAS disabled even
                // a null deviceId produces BadRequestException rather than ArgumentNullException.
                // These throws sit outside the try block and are not logged by its catch.
                tracer.WriteError("[CasClientWrapper] ObtainCasTicketAsync was called, but no CAS configuration was found within the roaming service's web.config file.");
                throw new BadRequestException(deviceId);
            }

            // The argument checks run only once CAS is known to be enabled.
            if (deviceId == null)
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            if (claimsPrincipal == null)
            {
                throw new ArgumentNullException(nameof(claimsPrincipal));
            }

            try
            {
                tracer.WriteInformation("[CasClientWrapper] CAS token has been requested for Device ID: {0}", deviceId);

                // The sid and email both come from the first security identifier claim through
                // null-conditional calls. A principal without that claim yields null sid and email
                // instead of an exception.
                var ticketParams = new CcCasTicketParams
                {
                    companyId = CasConfigurationManager.CasConfig.CustomerId,
                    ctx_user = new CcCasTicketCtxUserParams
                    {
                        logon_name = ((IIdentity)claimsPrincipal).Name,
                        sid = claimsPrincipal.FirstSecurityIdentifierClaim()?.User(),
                        email = claimsPrincipal.FirstSecurityIdentifierClaim()?.GetUpn()
                    },
                    storeUrl = CasConfigurationManager.StoreUrl,
                    deviceId = deviceId
                };

                tracer.WriteVerbose("[CasClientWrapper] Getting CAS enablement configuration data for Device ID: {0} from URL: {1}", deviceId, CasConfigurationManager.CasConfig?.EnablementService);
                // ConfigureAwait(false) lets the continuation run without returning to the
                // caller's synchronization context.
                var enablementResult = await ServiceLocation.GetInstance<ICasServiceClient>().GetEnablementConfigurationDataAsync(
                        CasConfigurationManager.CasConfig.EnablementService, ticketParams)
                    .ConfigureAwait(false);

                // Only exactly 200 counts as success. A 201 or 204 from CAS goes down the error
                // branch and reads EnablementError.
                if (enablementResult.CasStatusCode == HttpStatusCode.OK)
                {
                    tracer.WriteInformation("[CasClientWrapper] Successfully providing CAS token for Device ID: {0}.", deviceId);

                    return new RequestCasTicketResponse
                    {
                        Status = RequestCasTicketResponse.TicketStatus.success,
                        CustomerId = enablementResult.EnablementConfiguration.CwcCustomerId,
                        EventHubToken = enablementResult.EnablementConfiguration.EventHubToken,
                        EventHubEndpoint = enablementResult.EnablementConfiguration.EventHubEndpoint,
                        Expiry = enablementResult.EnablementConfiguration.EventHubExpiry,
                    };
                }

                //Mark the StoreFront response as an Error with the error code and the error message from the CAS error.
                tracer.WriteError("[CasClientWrapper] Failed to provide CAS token for Device ID {0}. Result code from CAS {1}.", deviceId, enablementResult.CasStatusCode);

                // ErrorId is a fixed string for every CAS-side failure, while the message and code
                // are copied from the CAS error so callers can tell failures apart.
                return new RequestCasTicketResponse
                {
                    Status = RequestCasTicketResponse.TicketStatus.error,
                    ErrorId = "STF_CAS_BACKEND_FAILURE",
                    ErrorMessage = enablementResult.EnablementError.ErrorMessage,
                    CasErrorCode = enablementResult.EnablementError.ErrorCode
                };
            }
            catch (Exception ex)
            {
                // Any exception from building the request or calling the service is logged here.
                tracer.WriteError("[CasClientWrapper] ObtainCasTicketAsync has failed to obtain a CAS ticket {0}", ex);
                // A bare throw rethrows the same exception with its original stack trace, so the
                // caller still sees the failure.
                throw;
            }
        }
    }
}
