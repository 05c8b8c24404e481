/*
 * Wraps already-encoded image bytes together with their pixel size and color depth so they can act
 * as an IWingImage.
 */
using System.IO;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public class WingImageContent : ImageContent, IWingImage
    {
        public WingImageContent(byte[] content, ImageFormat format, int size, int colorDepth)
            : base(content, format)
        {
            Size = size;
            ColorDepth = colorDepth;
        }

        public int Size { get; private set; }

        public int ColorDepth { get; private set; }

        /// <summary>
        /// Returns itself whatever format and size are asked for; no conversion happens here.
        /// </summary>
        public IImageContent Convert(ImageFormat format, int size)
        {
            return this;
        }

        public bool IsEmbeddableInIco(OperatingSystemIconFormat iconFormat) =>
            iconFormat == OperatingSystemIconFormat.Vista;

        /// <summary>
        /// Writes the stored bytes unchanged; IsEmbeddableInIco reports true only for the Vista
        /// format.
        /// </summary>
        public void WriteToIcoStream(Stream stream, OperatingSystemIconFormat iconFormat)
        {
            var content = Content;
            stream.Write(content, 0, content.Length);
        }
    }
}
