using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// Utility class for mapping between image mime types and the <see cref="ResourcesCommon.Models.ImageFormat"/> enum.
    /// </summary>
    public static class ImageMimeTypeMap
    {
        /// <summary>
        /// Both maps are filled together by Add, so every format has exactly one mime type and
        /// every mime type has exactly one format.
        /// </summary>
        private static readonly Dictionary<ImageFormat, string> enumToMimeType;
        private static readonly Dictionary<string, ImageFormat> mimeTypeToEnum;

        static ImageMimeTypeMap()
        {
            enumToMimeType = new Dictionary<ImageFormat, string>();
            // Mime type lookups ignore case, because header values may arrive in any casing.
            mimeTypeToEnum = new Dictionary<string, ImageFormat>(StringComparer.OrdinalIgnoreCase);

            Add(ImageFormat.Bmp24Rdp, "image/gif");
            Add(ImageFormat.Png, "image/png");
            Add(ImageFormat.Ico, "image/vnd.microsoft.icon");
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so registering the same format or mime type
        /// twice fails the static constructor and makes the whole type unusable.
        /// </summary>
        private static void Add(ImageFormat format, string mimeType)
        {
            enumToMimeType.Add(format, mimeType);
            mimeTypeToEnum.Add(mimeType, format);
        }

        /// <summary>
        /// Converts a enum format into the corresponding mime type.
        /// </summary>
        /// <param name="format">Enum format.</param>
        /// <returns>String representing the corresponding mime type.</returns>
        /// <exception cref="KeyNotFoundException"> Unexpected enum format.</exception>
        public static string ToMimeType(ImageFormat format)
        {
            // Throws KeyNotFoundException for any format not registered in the static constructor.
            return enumToMimeType[format];
        }

        /// <summary>
        /// Convert the mime type string to the corresponding <see cref="ImageFormat"/>.
        /// </summary>
        /// <param name="mimeType">Mime type to convert.</param>
        /// <param name="format">The image format value of the mime type if convert successfully.</param>
        /// <returns>Return true if it can convert the mime type successfully.</returns>
        public static bool ParseImageFormat(string mimeType, out ImageFormat format)
        {
            // A null mime type makes TryGetValue throw ArgumentNullException rather than return
            // false.
            return mimeTypeToEnum.TryGetValue(mimeType, out format);
        }
    }
}
