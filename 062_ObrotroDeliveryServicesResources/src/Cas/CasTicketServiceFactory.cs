/*
 * Creates CAS ticket services for a principal and token, and turns CAS client results into the
 * launch-facing CasTicketResponse. The static helper gives a service only when the launch asks for
 * CAS data and CAS is enabled, resolving the factory that
 * CasConfigurationManager.RegisterComponents registers. CasTicketService runs the async client
 * call synchronously, turns any failure into null, and then into a response with Success set to
 * false.
 */
using CloudStore = Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using CasMessaging = Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas.Messages;

using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas
{
    /// <summary>
    /// Resolved by interface from the container; each Create call makes a new service bound to the
    /// caller's principal and token.
    /// </summary>
    public class CasTicketServiceFactory : ICasTicketServiceFactory
    {
        public ICasTicketService Create(IClaimsPrincipal claimsPrincipal, IToken token)
        {
            return new CasTicketService(claimsPrincipal, token);
        }
        /// <summary>
        /// Returns null when CAS data is not requested, when CAS is disabled, or when no factory is
        /// registered, so callers must check for null.
        /// </summary>
        public static ICasTicketService GetCasTicketServiceFactoryInstance(LaunchParametersDto launchParameters, IClaimsPrincipal claimsPrincipal, IToken authenticationToken)
        {
            // A null IncludeCasData counts as false, so CAS data is only added when a launch asks
            // for it.
            if ((launchParameters.IncludeCasData ?? false) && CasConfigurationManager.IsCasEnabled)
            {
                return ServiceLocation.GetInstanceOrDefault<ICasTicketServiceFactory>()?.Create(claimsPrincipal, authenticationToken);
            }

            return null;
        }
    }

    /// <summary>
    /// The CAS ticket service implementation
    /// </summary>
    public class CasTicketService : ICasTicketService
    {
        private readonly IClaimsPrincipal claimsPrincipal;
        private readonly IToken token;

        /// <summary>
        /// Creates a CAS ticket service from the specified claimsPrincipal and token
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal</param>
        /// <param name="token">The token</param>
        public CasTicketService(IClaimsPrincipal claimsPrincipal, IToken token)
        {
            this.claimsPrincipal = claimsPrincipal;
            this.token = token;
        }

        /// <summary>
        /// Returns a CAS ticket for the specified device and user
        /// </summary>
        /// <param name="deviceId">The device identifier</param>
        /// <returns>The ticket response</returns>
        private CasMessaging.RequestCasTicketResponse GetCasTicketResponseInternal(string deviceId)
        {
            try
            {
                TraceHelper.Tracer.WriteVerbose("[CasTicketService] Attempting to call ObtainCasTicketAsync method.");
                var casWrapper = new CasClientWrapper();
                // Blocks the calling thread until the async ticket call finishes, because
                // GetCasTicketResponse is synchronous.
                var response = LaunchUtilities.RunSync(() => casWrapper.ObtainCasTicketAsync(deviceId, TraceHelper.Tracer, claimsPrincipal));
                TraceHelper.Tracer.WriteVerbose("[CasTicketService] Finished call ObtainCasTicketAsync. Returning result.");
                return response;
            }
            catch (TaskCanceledException)
            {
                // Both catch blocks return null, so a ticket failure never ends the launch; the
                // caller sees only a failed response.
                TraceHelper.Tracer.WriteError("[CasTicketService] Failed to obtain cas ticket (during a launch): A TaskCanceledException was thrown. It is likely the CAS service did not respond with a CAS ticket before the configured timeout was reached. UX is unlikely to have been impacted.");
                return null;
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteError("[CasTicketService] Failed to obtain cas ticket (during a launch). UX is unlikely to have been impacted: {0}", ex);
                return null;
            }
        }

        /// <inheritdoc />
        public CasTicketResponse GetCasTicketResponse(string deviceId)
        {
            // Null here means an exception was caught; a returned response can still carry the
            // error status.
            var casResponse = GetCasTicketResponseInternal(deviceId);
            // We are passing through the error states here as part of the test api can be used to test cas enablement
            if (casResponse is null || casResponse.Status != CasMessaging.RequestCasTicketResponse.TicketStatus.success)
            {
                TraceHelper.Tracer.WriteInformation("[CasTicketService] Unable to get CAS ticket response for device id: {0}", deviceId);
                // Only Success is set, so every other field stays null for failed or error-status
                // tickets.
                return new CasTicketResponse { Success = false };
            }

            var response = new CasTicketResponse
            {
                CustomerId = casResponse.CustomerId,
                EventHubEndpoint = casResponse.EventHubEndpoint,
                Success = true,
                EventHubToken = casResponse.EventHubToken,
                EventHubTokenExpiry = casResponse.Expiry.ToString(),
                DSAuth = casResponse.DSAuth
            };
            return response;
        }
    }
}
