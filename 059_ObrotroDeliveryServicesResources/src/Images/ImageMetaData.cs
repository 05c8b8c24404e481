/*
 * Plain holder for an image's size and colour depth.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    public class ImageMetaData
    {
        public int Size { get; set; }

        public int ColorDepth { get; set; }
    }
}
