/*
 * Image encodings; IImageCollection.GetImage takes one as its desired format.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public enum ImageFormat
    {
        Png,
        Gif,
        Ico,
        Bmp24Rdp
    }
}
