/*
 * Caches the images produced from one image collection, keyed by query, so each distinct query is
 * built once and later calls reuse the stored content.
 */
using System.Collections.Concurrent;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public class ImageSet
    {
        private const int DefaultImageSize = 32;

        private readonly ConcurrentDictionary<ImageParametersQuery, IImageContent> images =
            new ConcurrentDictionary<ImageParametersQuery, IImageContent>();

        private readonly IImageCollection imageCollection;

        public ImageSet(IImageCollection imageCollection)
        {
            this.imageCollection = imageCollection;
        }

        public IImageContent GetImage(ImageParametersQuery parameters)
        {
            // Under concurrent calls GetOrAdd may run CreateImage more than once for the same key,
            // but only one result is stored and returned; a null result is stored as well.
            return this.images.GetOrAdd(parameters, this.CreateImage);
        }

        private IImageContent CreateImage(ImageParametersQuery queryParameters)
        {
            // Any format other than Ico goes to GetImage, where a missing size means 32. Ico
            // requests ignore size and depth and always ask for the Vista icon format.
            if (queryParameters.Format != ImageFormat.Ico)
            {
                return imageCollection.GetImage(queryParameters.Format, queryParameters.Size ?? DefaultImageSize, queryParameters.Depth);
            }

            return imageCollection.GetIco(OperatingSystemIconFormat.Vista);
        }
    }
}
