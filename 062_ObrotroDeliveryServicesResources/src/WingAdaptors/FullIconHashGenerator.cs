/*
 * Produces a Base64 fingerprint of a resource's icon imagery, or null when there is nothing to
 * hash. It prefers the hash of the resource's full icon data. Only when that yields nothing does
 * it hash the raw bytes of the multi-image icons, concatenated in sorted order and followed by the
 * display icon. Sorting by colour depth, then size, then MIME type means icons that differ in
 * these keys hash the same whatever order the resource lists them in; ties keep the resource's
 * order because OrderBy is stable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;
using com.obrotro.wing;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public class FullIconHashGenerator
    {
        public string GenerateFullIconHash(Resource resource)
        {
            if (resource == null)
            {
                return null;
            }

            var contentByteArrayForHash = GetHashFromIco(resource) ?? GetHashFromMultiIcons(resource);
            if (contentByteArrayForHash != null)
            {
                return Convert.ToBase64String(contentByteArrayForHash);
            }

            return null;
        }

        private byte[] GetHashFromIco(Resource resource)
        {
            var icoData = resource.GetFullIconData();
            return GetHashFromIcoData(icoData);
        }

        public static byte[] GetHashFromIcoData(IcoData icoData)
        {
            if (icoData != null)
            {
                return Hash.GetHashBytes(icoData.Data);
            }

            return null;
        }

        private byte[] GetHashFromMultiIcons(Resource resource)
        {
            var orderedIcons = GetOrderedIcons(resource);
            if (orderedIcons.Any())
            {
                return GenerateHash(orderedIcons.Select(GetIconBytes));
            }

            return null;
        }

        private static byte[] GetIconBytes(Icon icon)
        {
            return icon.RawBytes;
        }

        private static List<Icon> GetOrderedIcons(Resource resource)
        {
            // A missing icon list is treated as empty, so a resource with only a display icon
            // still hashes that one icon; with neither, GetHashFromMultiIcons returns null.
            var icons = resource.GetMultiImageIcons() ?? new Icon[0];
            var sortedIcons = icons
                .OrderBy(icon => icon.ColorDepth)
                .ThenBy(icon => icon.Size)
                .ThenBy(icon => icon.ImageMimeType).ToList();

            var displayIcon = resource.GetDisplayIcon();
            if (displayIcon != null)
            {
                // The display icon is added after sorting, so its bytes always come last in the
                // hashed input.
                sortedIcons.Add(displayIcon);
            }
            return sortedIcons;
        }

        private static byte[] GenerateHash(IEnumerable<byte[]> contentByteArrays)
        {
            var concatenatedIconBytes = new List<byte>();

            foreach (var contentByteArray in contentByteArrays)
            {
                concatenatedIconBytes.AddRange(contentByteArray);
            }

            return Hash.GetHashBytes(concatenatedIconBytes.ToArray());
        }
    }
}
