using com.obrotro.wing.core;
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Used to provide resource details in a cache.
    /// </summary>
    /// <typeparam name="TValue">The type of resource details to be cached</typeparam>
    public interface IResourceDetailsCache<TValue>
    {
        /// <summary>
        /// Gets the details cached against the specified resource.
        /// If no value is cached, invokes the specified function to create the value,
        /// caches that result against the resource, and returns the value.
        /// </summary>
        /// <param name="resource">The resource for which to retrieve details.</param>
        /// <param name="valueCreator">A function to create resource details to cache against the resource if no detail is already cached.</param>
        /// <returns>The cached details for the specified resource, or newly created details if no detail was already cached</returns>
        TValue GetOrCreateDetail(Resource resource, Func<Resource, TValue> valueCreator);
    }
}
