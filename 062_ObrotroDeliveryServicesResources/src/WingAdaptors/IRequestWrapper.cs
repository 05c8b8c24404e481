using com.obrotro.wing.core;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Provides services for the creation of objects that are required by the methods of the AppLaunch Wing class.
    /// </summary>
    public interface IRequestWrapper
    {
        /// <summary>
        /// Gets the context associated with the current request.
        /// </summary>
        Context Context { get; }

        /// <summary>
        /// Gets a value indicating whether the client certificate was used for authentication in the current request.
        /// </summary>
        bool IsSmartcard { get; }

        /// <summary>
        /// Gets the IProvider instance associated with the current request.
        /// </summary>
        IProvider Engine { get; }

        /// <summary>
        /// Gets the farm names associated to the request.
        /// </summary>
        /// <returns>List of farm names</returns>
        List<string> GetAggregationFarmNames(string aggregationGroup);

        /// <summary>
        /// Gets the primary farm names associated to the request.
        /// </summary>
        /// <returns>List of primary farm names</returns>
        List<string> GetAggregationPrimaryFarmNames(string aggregationGroup);

        /// <summary>
        /// Gets a value indicating whether the request is a passthrough request.
        /// </summary>
        bool IsPassthrough { get; }

        /// <summary>
        /// The session base URL for being able to direct requests to RADE.
        /// </summary>
        string RADESessionUrl { get; }
    }
}
