using System.IO;
using com.obrotro.wing;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    /// <summary>
    /// Wraps a WING icon as an image; icons without image bytes give null. A PNG icon goes into
    /// Vista icon files as it is; other icons are only converted.
    /// </summary>
    internal static class WingImageFactory
    {
        private const string PngMimeType = "image/png";

        public static IWingImage Create(Icon icon)
        {
            if (icon == null || icon.Image == null || icon.Image.Length == 0)
            {
                return null;
            }

            return new WingIconImage(icon);
        }

        private sealed class WingIconImage : IWingImage
        {
            private readonly Icon icon;

            public WingIconImage(Icon icon)
            {
                this.icon = icon;
            }

            public int Size => icon.Size;

            public int ColorDepth => icon.ColorDepth;

            public IImageContent Convert(ImageFormat format, int size)
            {
                return new ImageContent(ImageConverter.ConvertImage(icon.Image, format, size), format);
            }

            public bool IsEmbeddableInIco(OperatingSystemIconFormat iconFormat) =>
                iconFormat == OperatingSystemIconFormat.Vista && string.Equals(icon.ImageMimeType, PngMimeType, System.StringComparison.OrdinalIgnoreCase);

            public void WriteToIcoStream(Stream stream, OperatingSystemIconFormat iconFormat)
            {
                var content = icon.Image;
                stream.Write(content, 0, content.Length);
            }
        }
    }
}
