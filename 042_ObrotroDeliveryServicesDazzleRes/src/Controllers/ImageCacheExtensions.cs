namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;

    /// <summary>
    /// The image controller's reads and fills of the image cache, keyed by a resource's image thumbprint.
    /// </summary>
    internal static class ImageCacheExtensions
    {
        public static IImageContent LookupImageContent(this IImageCache cache, string thumbprint, ImageParametersQuery parameters)
        {
            return cache.TryGetImage(thumbprint, parameters, out var content) ? content : null;
        }

        public static void UpdateResourcesImageCache(this IImageCache cache, IEnumerable<ResourceWrapper> resources)
        {
            foreach (var resource in resources.Where(r => !string.IsNullOrEmpty(r.ImageThumbprint)))
            {
                cache.EnsureImageDataSet(resource.ImageThumbprint, () => resource.Resource.GetImageCollection());
            }
        }
    }
}
