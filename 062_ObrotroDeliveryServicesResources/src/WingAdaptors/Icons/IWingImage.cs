/*
 * Declares an icon image with a size and colour depth that can be converted to another format and
 * size, and checked for and written into an ICO stream.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using System.IO;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public interface IWingImage
    {
        int Size { get; }
        int ColorDepth { get; }
        IImageContent Convert(ImageFormat format, int size);
        bool IsEmbeddableInIco(OperatingSystemIconFormat iconFormat);
        void WriteToIcoStream(Stream stream, OperatingSystemIconFormat iconFormat);
    }
}
