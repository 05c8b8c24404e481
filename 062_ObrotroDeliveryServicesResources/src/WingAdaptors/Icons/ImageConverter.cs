/*
 * Decodes image bytes or a stream into a GDI+ Bitmap, scales it to a square of the given size and
 * encodes it as GIF or PNG, returning the encoded bytes. Each ConvertImage overload hands off to
 * the next: bytes become a MemoryStream, a stream becomes a Bitmap, and the Bitmap goes through
 * ResizeImage and then ConvertToFormat. Only the overload taking the project's ImageFormat maps
 * and checks the target format. The System.Drawing overloads pass whatever encoder they are given
 * straight to Image.Save.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Obrotro.DeliveryServices.ResourcesCommon.Models;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public static class ImageConverter
    {
        /// <summary>
        /// These are the two formats ConvertImageFormat can map; it returns null for any other
        /// value.
        /// </summary>
        public static readonly ImageFormat[] SupportedOutputFormats = new[]
        {
            ImageFormat.Gif, ImageFormat.Png
        };

        public static byte[] ConvertImage(byte[] inputImage, ImageFormat outputFormat, int size)
        {
            if (inputImage == null) throw new ArgumentNullException("inputImage");

            // The stream is disposed only after the Bitmap built from it, because GDI+ needs the
            // source stream for the bitmap's whole lifetime.
            using (var stream = new MemoryStream(inputImage))
            {
                return ConvertImage(stream, outputFormat, size);
            }
        }

        public static byte[] ConvertImage(Stream stream, ImageFormat outputFormat, int size)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            var outputImageFormat = ConvertImageFormat(outputFormat);
            // Null means this format has no System.Drawing encoder here (Ico, for example), so it
            // is rejected before any decoding.
            if (outputImageFormat == null)
            {
                throw new ArgumentOutOfRangeException("outputFormat");
            }

            using (var image = new Bitmap(stream))
            using (var resizedImage = ResizeImage(image, size, size))
            {
                return ConvertToFormat(resizedImage, outputImageFormat);
            }
        }

        public static byte[] ConvertImage(Stream stream, System.Drawing.Imaging.ImageFormat outputFormat, int size)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            using (var image = new Bitmap(stream))
            using (var resizedImage = ResizeImage(image, size, size))
            {
                return ConvertToFormat(resizedImage, outputFormat);
            }
        }

        public static byte[] ConvertImage(Image image, System.Drawing.Imaging.ImageFormat outputFormat, int size)
        {
            if (image == null) throw new ArgumentNullException("image");

            using (var resizedImage = ResizeImage(image, size, size))
            {
                return ConvertToFormat(resizedImage, outputFormat);
            }
        }

        public static byte[] ConvertToFormat(Image image, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, imageFormat);
                // ToArray copies the written bytes, so the result stays valid after the stream is
                // disposed.
                return stream.ToArray();
            }
        }

        public static Image ResizeImage(Image image, int width, int height)
        {
            // When the size already matches, the same instance comes back and no new bitmap is
            // drawn.
            if ((image.Width == width) && (image.Height == height))
            {
                return image;
            }

            var newImage = new Bitmap(width, height);

            using (var graphics = Graphics.FromImage(newImage))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                // The whole source is drawn into the target rectangle, so the aspect ratio is not
                // kept: a 48x32 source asked for at size 32 becomes 32x32, squeezed horizontally.
                graphics.DrawImage(image, 0, 0, newImage.Width, newImage.Height);
            }

            return newImage;
        }

        public static System.Drawing.Imaging.ImageFormat ConvertImageFormat(ImageFormat dsImageFormat)
        {
            switch (dsImageFormat)
            {
                case ImageFormat.Png:
                    return System.Drawing.Imaging.ImageFormat.Png;

                case ImageFormat.Gif:
                    return System.Drawing.Imaging.ImageFormat.Gif;
            }

            return null;
        }
    }
}
