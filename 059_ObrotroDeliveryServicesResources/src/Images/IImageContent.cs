namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    /// <summary>
    /// Represents data for a cached image.
    /// </summary>
    public interface IImageContent
    {
        /// <summary>
        /// The bytes of an image.
        /// </summary>
        byte[] Content { get; }

        /// <summary>
        /// The format of the image as contained within <see cref="Content"/>
        /// </summary>
        ImageFormat Format { get; }
    }
}
