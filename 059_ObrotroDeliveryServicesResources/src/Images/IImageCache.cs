/*
 * Cache of images keyed by thumbprint, queried with ImageParametersQuery and filled through a
 * delegate that creates an image collection.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public interface IImageCache
    {
        bool TryGetImage(string thumbprint, ImageParametersQuery parameters, out IImageContent image);
        void EnsureImageDataSet(string thumbprint, Func<IImageCollection> imageDataCreator);
        void Clear();
    }
}
