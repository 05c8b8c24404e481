using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    /// <summary>
    /// Image bytes in a known format.
    /// </summary>
    public class ImageContent : IImageContent
    {
        public ImageContent(byte[] content, ImageFormat format)
        {
            Content = content;
            Format = format;
        }

        public byte[] Content { get; private set; }

        public ImageFormat Format { get; private set; }
    }
}
