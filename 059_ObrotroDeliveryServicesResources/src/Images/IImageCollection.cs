/*
 * A set of images with metadata, returning an image by format, size and optional depth, or an ICO
 * for an OperatingSystemIconFormat.
 */
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public interface IImageCollection
    {
        int Count { get; }
        ReadOnlyCollection<ImageMetaData> MetaData { get; }
        IImageContent GetIco(OperatingSystemIconFormat targetIconFormat);
        IImageContent GetImage(ImageFormat desiredFormat, int desiredSize, int? desiredDepth);
    }
}
