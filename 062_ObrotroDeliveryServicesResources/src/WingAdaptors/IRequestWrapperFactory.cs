using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.rade;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.WING.Adaptors;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Provides services for the creation of request wrappers.
    /// </summary>
    public interface IRequestWrapperFactory
    {
        /// <summary>
        /// Creates an instance of the request wrapper using the specified objects.
        /// </summary>
        /// <param name="claimsPrincipal">The claims contained within the request</param>
        /// <param name="deviceInfo">The device to which the resources are launched</param>
        /// <param name="gateway">The gateway used to pass the request</param>
        /// <param name="isLaunchRequest">Indicates whether the request is a direct launch request</param>
        /// <returns>An initialised request wrapper</returns>
        IRequestWrapper Create(IClaimsPrincipal claimsPrincipal, DeviceInfo deviceInfo, GatewayState gateway, bool isLaunchRequest);

        /// <summary>
        /// Creates an instance of the request wrapper using the specified objects.
        /// </summary>
        /// <param name="accessToken">The access token containing the claims</param>
        /// <param name="deviceInfo">The device to which the resources are launched</param>
        /// <param name="gateway">The gateway used to pass the request</param>
        /// <param name="isLaunchRequest">Indicates whether the request is a direct launch request</param>
        /// <returns>An initialised request wrapper</returns>
        IRequestWrapper Create(WingAccessToken accessToken, DeviceInfo deviceInfo, GatewayState gateway, bool isLaunchRequest);

        /// <summary>
        /// The Wing websites configuration used to build request wrappers
        /// </summary>
        IOConfig IOConfiguration { get; }

        /// <summary>
        /// The Wing websites global configuration used to build request wrappers
        /// </summary>
        GlobalConfiguration GlobalConfiguration { get; }

        /// <summary>
        /// Authentication settings used to build request wrappers.
        /// </summary>
        WingAuthenticationConfiguration WingAuthenticationConfiguration { get; }

        /// <summary>
        /// Get the leasing status source from the page context and in the parent context. It can be farm, obrotro_support... etc
        /// </summary>
        /// <returns>A read-only collection containing the sources of leasing status</returns>
        ReadOnlyCollection<IMpsSource> GetLeasingStatusSources();

        /// <summary>
        /// Creates a /Rade endpoint wrapper.
        /// </summary>
        /// <returns>The rade session service</returns>
        RadeService CreateRadeService();

        /// <summary>
        /// Retrieves all farm sets for current context.
        /// </summary>
        /// <returns>The farm sets context</returns>
        FarmSetsContext GetAllFarmsContext();
    }
}
