using System.Security.Principal;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

using com.obrotro.wi.config;

using PublicAPI;

namespace com.obrotro.wing.core.connectionroutingprovider
{
	/// <summary>
	/// Default gateway identification
	/// </summary>
	public static class DefaultGatewayIdentification
	{
		private static readonly Tracer Tracer = WingTraceHelper.LaunchTracer;

		/// <summary>
		/// Gets the gateway associated with the current request
		/// </summary>
		/// <param name="env">Request user's context</param>
		/// <returns>The object containing gateway information for the current request</returns>
		public static GatewayState GetGatewayState(Context env)
		{
			// Get the gateway associated with the request
			GatewayState requestGateway = env.GetGateway();
			// A null gateway means the request came in directly; that flag later decides whether
			// direct-access-disabled zone or farm settings are skipped.
			bool directAccess = requestGateway == null;
			// The request's gateway is only kept as the fallback when it has an StaClient;
			// otherwise the fallback is no gateway at all.
			GatewayState requestGatewayForHdxRouting = requestGateway != null && requestGateway.StaClient != null ? requestGateway : null;
			if (directAccess)
			{
				Tracer.WriteVerbose("Gateway Identification: No Gateway detected from request.");
			}
			else
			{
				Tracer.WriteVerbose("Gateway Identification: Gateway detected from request: '{0}' suitable for HDX routing: {1}",
									requestGateway.Name,
									requestGatewayForHdxRouting != null);
			}

			// Get all the data needed for finding the Gateway via the Gateway Service (including:
			//    zone uid, zone name, source farm name... etc)
			string zoneUid = env.GetZoneUid();
			string zoneName = env.GetZoneName();
			string sourceFarmName = env.GetSourceFarmName();
			string product = env.GetProductName();
			string restrictPops = env.GetRestrictPoPsValue();
			string feedGuid = env.GetFeedGuid();
			string serverAddress = env.GetServerAddress();

			Tracer.WriteVerbose(
				"Gateway Identification: Find gateway for farm {0} and zone uid:{1} zone name:{2} (direct access:{3}) product:{4} restrictPoPs:{5}.",
				sourceFarmName,
				zoneUid,
				zoneName,
				directAccess,
				product,
				restrictPops);

			// Get the Gateway service (if any)
			IGatewayService gatewayService = ServiceLocation.GetInstanceOrDefault<IGatewayService>();
			Tracer.WriteVerbose("Gateway Identification: [NGCS] Gateway Service: {0}", gatewayService);

			if (gatewayService == null)
			{
				Tracer.WriteVerbose("Gateway Identification: [NGCS] No Gateway Service definition found.");
			}
			else if (!gatewayService.Enabled) // Gateway service definition exists - check whether it's enabled or not
			{
				Tracer.WriteVerbose("Gateway Identification: [NGCS] Gateway Service integration disabled.");
			}
			else // Gateway service is enabled - use it to get the Gateway for the request
			{
				Tracer.WriteVerbose("Gateway Identification: [NGCS] Contacting Gateway Service.");

				GatewayServiceContext gsContext = new GatewayServiceContext()
				{
					ZoneId = zoneUid,
					ZoneName = zoneName,
					UserName = GetUserName(env),
					Product = product,
					RestrictPoPs = restrictPops,
					FeedGuid = feedGuid,
					ServerAddress = serverAddress
				};

				// Use gateway service to get the Gateway for the HDX traffic
				GatewayServiceResult gsFindGatewayResult = gatewayService.FindGateway(gsContext);

				// A handled result is returned as-is, even when its Gateway is null, so zone and
				// farm settings and the STA replacement are never applied to it.
				if (gsFindGatewayResult.Handled) // If the service handles the request, use its answer
				{
					Tracer.WriteVerbose("Gateway Service returned: {0}", gsFindGatewayResult.Gateway);
					return gsFindGatewayResult.Gateway;
				}
				else // Otherwise, move on to in-Wing analysis
				{
					Tracer.WriteVerbose("Gateway Service not handling this request");
				}
			}

			// At this point, we know the Gateway service is either not present or disabled, or it didn't handle the request
			// Let's progress to the in-Wing analytics
			// Find optimal gateway if configured
			GatewayState gatewayForHdxRouting = FindGatewayForHdxRouting(
				requestGatewayForHdxRouting,
				zoneUid,
				directAccess,
				zoneName,
				sourceFarmName);

			// Get the replacement StaClient from the gateway service, if it is enabled
			// NOTE - we use the Gateway service to get the STA override too - if the Gateway service is not there, or 
			// it didn't handle the request, then the replacementStaClient will be null, and the original Gateway will
			// be used as-is
			var restrictPoPFeatureOn = FeatureToggleState.IsFeatureToggleEnabled("StoreFrontGWaaS_Product_RestrictPop");
			// No replacement is sought when there is no gateway to route through or no gateway
			// service; a disabled or non-handling service is still asked here.
			var replacementStaClient = gatewayForHdxRouting == null || gatewayService == null
										   ? null
										   : !restrictPoPFeatureOn
												 ? gatewayService.GetReplacementStaClient(gatewayForHdxRouting.StaClient)
												 : gatewayService.GetReplacementStaClient(
													 gatewayForHdxRouting.StaClient,
													 product,
													 restrictPops);

			if (replacementStaClient != null)
			{
				// The gateway is cloned before its StaClient is replaced, so the configured or
				// request-owned gateway object is left untouched.
				gatewayForHdxRouting = gatewayForHdxRouting.Clone();
				gatewayForHdxRouting.StaClient = replacementStaClient;
			}

			return gatewayForHdxRouting;
		}

		/// <summary>
		/// Finds the gateway that will be used to route HDX traffic for the given request.
		/// </summary>
		/// <param name="requestGatewayForHdxRouting">The gateway associated with the request. Will be used if the zone or farm is not configured to use a specific optimal gateway.</param>
		/// <param name="zoneUid">The UID that identifies the source appliance of the HDX traffic.</param>
		/// <param name="directAccess">A boolean value that indicates if the request is the result of a direct access request.</param>
		/// <param name="zoneName">The name of the source appliance of the HDX traffic</param>
		/// <param name="sourceFarmName">The name of the farm hosting the application.</param>
		/// <returns>The gateway that will be used to route HDX traffic for the given request.</returns>
		private static GatewayState FindGatewayForHdxRouting(
			GatewayState requestGatewayForHdxRouting,
			string zoneUid,
			bool directAccess,
			string zoneName,
			string sourceFarmName)
		{
			// Get the configuration containing the optimal gateways
			OptimalGatewayForFarmsConfiguration optimalGatewayForFarmsConfiguration = ServiceLocation.GetInstanceOrDefault<OptimalGatewayForFarmsConfiguration>();
			// Without the configuration the request's gateway, possibly null, is the answer.
			if (optimalGatewayForFarmsConfiguration == null)
			{
				Tracer.WriteVerbose("Optimal gateway for farms configuration not found.");
				return requestGatewayForHdxRouting;
			}

			// Check if zone uid is configured to use a specific gateway
			if (zoneUid != null &&
				TryFindZoneOptimalGateway(optimalGatewayForFarmsConfiguration, zoneUid, directAccess, out GatewayState optimalGatewayState))
			{
				// The gateway may be null here, which means the zone asked for direct access.
				Tracer.WriteVerbose("Found optimal HDX gateway {0} for zone {1}", optimalGatewayState != null ? optimalGatewayState.Name : "<Null>", zoneUid);
				return optimalGatewayState;
			}

			// Check if zone name is configured to use a specific gateway
			if (zoneName != null &&
				TryFindZoneOptimalGateway(optimalGatewayForFarmsConfiguration, zoneName, directAccess, out optimalGatewayState))
			{
				Tracer.WriteVerbose("Found optimal HDX gateway {0} for zone {1}", optimalGatewayState != null ? optimalGatewayState.Name : "<Null>", zoneName);
				return optimalGatewayState;
			}

			// Check if source farm is configured to use a specific gateway
			if (sourceFarmName != null &&
				TryFindFarmOptimalGateway(optimalGatewayForFarmsConfiguration, sourceFarmName, directAccess, out optimalGatewayState))
			{
				Tracer.WriteVerbose("Found optimal HDX gateway {0} for farm {1}", optimalGatewayState != null ? optimalGatewayState.Name : "<Null>", sourceFarmName);
				return optimalGatewayState;
			}

			Tracer.WriteVerbose("No optimal HDX gateway found for farm {0} and zone uid {1} zone name {2}.", sourceFarmName, zoneUid, zoneName);
			return requestGatewayForHdxRouting;
		}

		/// <summary>
		/// Returns null when there is no context or no claims principal, so the gateway service may
		/// receive no user name.
		/// </summary>
		private static string GetUserName(Context env)
		{
			IClaimsPrincipal claimsPrincipal = env?.ClaimsPrincipal;
			string userName = claimsPrincipal != null ? ((IIdentity)claimsPrincipal).Name : null;
			return userName;
		}

		/// <summary>
		/// Finds a gateway for the HDX traffic whose source is the given zone
		/// </summary>
		/// <param name="config">The configuration containing the list of optima gateway enabled zones.</param>
		/// <param name="zone">The source zone of the HDX traffic</param>
		/// <param name="directAccess">A boolean value that indicates if the request is the result of a direct access request.</param>
		/// <param name="optimalGatewayState">The optimal gateway for the given zone</param>
		/// <returns>True if the zone has an optimal gateway configured for it; false otherwise</returns>
		private static bool TryFindZoneOptimalGateway(
			OptimalGatewayForFarmsConfiguration config,
			string zone,
			bool directAccess,
			out GatewayState optimalGatewayState)
		{
			optimalGatewayState = null;

			// A missing entry returns false so the caller moves on to the next lookup.
			if (!config.TryGetGatewayForZone(zone, out OptimalGatewayConfiguration optimalGatewayConfiguration))
			{
				Tracer.WriteVerbose("No optimal gateway is configured for the zone '{0}'.", zone);
				return false;
			}

			// An entry with no configuration means direct access: it returns true with a null
			// gateway, which stops further lookups.
			if (optimalGatewayConfiguration == null)
			{
				Tracer.WriteVerbose("The zone '{0}' is configured to use direct access. No gateway will be used for the launch.", zone);
				return true;
			}

			var isEnabledOnDirectAccess = optimalGatewayConfiguration.EnabledOnDirectAccess;
			// Returning false rather than true lets a farm setting or the request's gateway still
			// apply to direct-access users.
			if (directAccess && !isEnabledOnDirectAccess)
			{
				Tracer.WriteVerbose("The zone '{0}' is not configured to use an HDX routing gateway for internal users.", zone);
				return false;
			}

			optimalGatewayState = optimalGatewayConfiguration.OptimalGateway;
			Tracer.WriteVerbose("The zone '{0}' is configured to use the optimal gateway '{1}'.", zone, optimalGatewayState.Name);
			return true;
		}

		/// <summary>
		/// Finds a gateway for the HDX traffic for the given farm, if it has one configured for it
		/// </summary>
		/// <param name="config">The configuration containing the list of optima gateway enabled zones.</param>
		/// <param name="farmName">The source farm of the HDX traffic</param>
		/// <param name="directAccess">A boolean value that indicates if the request is the result of a direct access request.</param>
		/// <param name="optimalGatewayState">The optimal gateway for the given farm</param>
		/// <returns>True if the farm has an optimal gateway configured for it; false otherwise</returns>
		private static bool TryFindFarmOptimalGateway(
			OptimalGatewayForFarmsConfiguration config,
			string farmName,
			bool directAccess,
			out GatewayState optimalGatewayState)
		{
			optimalGatewayState = null;

			// Same rules as the zone lookup: missing entry gives false, null entry gives true with
			// no gateway.
			if (!config.TryGetGatewayForFarm(farmName, out OptimalGatewayConfiguration optimalGatewayConfiguration))
			{
				Tracer.WriteVerbose("No optimal gateway is configured for the farm '{0}'.", farmName);
				return false;
			}

			if (optimalGatewayConfiguration == null)
			{
				Tracer.WriteVerbose("The farm '{0}' is configured to use direct access. No gateway will be used for the launch.", farmName);
				return true;
			}

			var isEnabledOnDirectAccess = optimalGatewayConfiguration.EnabledOnDirectAccess;
			if (directAccess && !isEnabledOnDirectAccess)
			{
				Tracer.WriteVerbose("The farm '{0}' is not configured to use an HDX routing gateway for internal users.", farmName);
				return false;
			}

			optimalGatewayState = optimalGatewayConfiguration.OptimalGateway;
			Tracer.WriteVerbose("The farm '{0}' is configured to use the optimal gateway '{1}'.", farmName, optimalGatewayState.Name);
			return true;
		}
	}
}
