using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// This class provides helper methods for the Accept http header values used for image resources.
    /// </summary>
    public class ImageAcceptTypeHelper
    {
        /// <summary>
        /// Order matters: when the client sends no accept types, or accepts a wildcard, Png is
        /// offered before Bmp24Rdp.
        /// </summary>
        private static readonly ImageFormat[] DefaultPrioritisedImageFormats =
        {
            ImageFormat.Png,
            ImageFormat.Bmp24Rdp
        };

        private static readonly string[] WildCards =
        {
            "*/*",
            "image/*"
        };

        /// <summary>
        /// Returns an array of image formats specified by the provided accept types.
        /// </summary>
        /// <param name="acceptTypes">Accept types to process</param>
        /// <returns>Array of image formats ordered by they were processed</returns>
        public static ImageFormat[] GetImageAcceptTypes(string[] acceptTypes)
        {
            // A missing or empty header is treated as "accept anything" and yields the default
            // formats rather than an empty array.
            if (acceptTypes == null || acceptTypes.Length == 0)
            {
                // A copy is returned so callers cannot reorder or overwrite the shared static
                // array.
                return DefaultPrioritisedImageFormats.ToArray();
            }

            var formats = new List<ImageFormat>();

            // Formats keep the order they appear in the header. For example, "image/png,
            // image/vnd.microsoft.icon" gives Png then Ico. Unknown types are skipped silently.
            foreach (var acceptType in acceptTypes)
            {
                ImageFormat imageFormat;

                if (ImageMimeTypeMap.ParseImageFormat(acceptType, out imageFormat))
                {
                    AddFormat(formats, imageFormat);
                }
            }

            if (acceptTypes.Any(IsWildcardType))
            {
                foreach (var imageFormat in DefaultPrioritisedImageFormats)
                {
                    AddFormat(formats, imageFormat);
                }
            }

            return formats.ToArray();
        }

        /// <summary>
        /// Keeps the list free of duplicates so a format named twice, or also covered by a
        /// wildcard, keeps its first position.
        /// </summary>
        private static void AddFormat(ICollection<ImageFormat> formats, ImageFormat format)
        {
            if (!formats.Contains(format))
            {
                formats.Add(format);
            }
        }

        private static bool IsWildcardType(string acceptType)
        {
            return WildCards.Contains(acceptType);
        }

        /// <summary>
        /// Helper method that returns a formatted string of the provided formats for tracing and debugging purposes.
        /// </summary>
        /// <param name="formats">Formats to be formatted into a string.</param>
        /// <returns>Formatted string containing the accept types.</returns>
        public static string Format(ImageFormat[] formats)
        {
            var formattedAcceptTypes = new System.Text.StringBuilder("");

            foreach (var format in formats)
            {
                // Each name is followed by a space, so the result ends with a trailing space and
                // is empty for an empty array.
                formattedAcceptTypes.Append((Enum.GetName(typeof(ImageFormat), format) + " "));
            }
            return formattedAcceptTypes.ToString();
        }
    }
}
