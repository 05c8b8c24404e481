/*
 * Presents an ico-based collection and a multi-image collection as one IImageCollection. Requests
 * for images wider than 64 pixels go to the ico side, and everything else goes to the multi-image
 * side. The constructor records once whether the ico has any such large entries; if it has none,
 * every request goes to the multi-image collection. Metadata and count are taken from the ico
 * collection alone. For a Vista icon, the multi-image images are combined with the ico's large
 * entries, re-encoded as PNG, before IcoConverter builds the icon bytes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using com.obrotro.wing;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    public class WingCombinedImageCollection : IImageCollection
    {
        private readonly WingIco icoCollection;
        private readonly WingImageCollection iconsCollection;
        private readonly bool icoHasLargeImages;

        public WingCombinedImageCollection(WingIco icoCollection, WingImageCollection iconsCollection)
        {
            if (icoCollection == null) throw new ArgumentNullException("icoCollection");
            if (iconsCollection == null) throw new ArgumentNullException("iconsCollection");

            this.icoCollection = icoCollection;
            this.iconsCollection = iconsCollection;
            this.icoHasLargeImages = icoCollection.IconEntries.Any(IsLargeImage);

            // The size lists are built only when verbose tracing is on; each list is distinct, in
            // ascending order and comma-joined.
            if (TraceHelper.Tracer.TraceVerbose)
            {
                var iconsSizes = iconsCollection
                    .MetaData.Select(md => md.Size)
                    .Distinct()
                    .OrderBy(size => size)
                    .ToArrayString(",");

                var icoSizes = icoCollection
                    .MetaData.Select(md => md.Size)
                    .Distinct()
                    .OrderBy(size => size)
                    .ToArrayString(",");

                TraceHelper.Tracer.WriteVerbose(
                    "Combined ico + multi-image collection icons sizes {0} ico sizes {1}",
                    iconsSizes,
                    icoSizes);
            }

            MetaData = icoCollection.MetaData;
            Count = MetaData.Count;
        }

        public ReadOnlyCollection<ImageMetaData> MetaData { get; private set; }

        public int Count { get; private set; }

        public IImageContent GetIco(OperatingSystemIconFormat icoFormat)
        {
            var isVistaFormat = OperatingSystemIconFormat.Vista.Equals(icoFormat);

            // A non-Vista format, or an ico with no large entries, is built entirely from the
            // multi-image side.
            if (!isVistaFormat || !icoHasLargeImages)
            {
                // If we want the 16-bit-or-less icons then just use the PNG way.
                return iconsCollection.GetIco(icoFormat);
            }

            // The list is copied so that adding the ico entries does not change the multi-image
            // collection's own Images.
            var images = new List<IWingImage>(iconsCollection.Images);
            images.AddRange(
                icoCollection
                    .IconEntries
                    .Where(IsLargeImage)
                    .Select(data =>
                    {
                        // Each large entry is encoded as PNG at its own width, so a 256-pixel
                        // entry yields 256-pixel PNG bytes, which are later written into the icon
                        // unchanged.
                        var stream = icoCollection.GetImageStream(data, System.Drawing.Imaging.ImageFormat.Png, data.Width);

                        return new PngWingImage(data, stream);
                    }));

            var iconBytes = IcoConverter.CreateIcoBytes(images, icoFormat);

            if (iconBytes != null)
            {
                return new ImageContent(iconBytes, ImageFormat.Ico);
            }

            return null;
        }

        public IImageContent GetImage(ImageFormat desiredFormat, int desiredSize, int? desiredDepth)
        {
            // Requests for 64 pixels or less stay on the multi-image side. For example, 48 goes
            // there, while 128 goes to the ico when it has large entries.
            if (!icoHasLargeImages || !IsLargeImageSize(desiredSize))
            {
                return iconsCollection.GetImage(desiredFormat, desiredSize, desiredDepth);
            }

            return icoCollection.GetImage(desiredFormat, desiredSize, desiredDepth);
        }

        private static bool IsLargeImage(IcoImageEntry icoImageEntry) =>
            IsLargeImageSize(icoImageEntry.Width);

        private static bool IsLargeImageSize(int size) => size > 64;

        /// <summary>
        /// Holds pre-encoded PNG bytes for one ico entry. It can be embedded only in a Vista icon
        /// and cannot be converted, because Convert always throws.
        /// </summary>
        private class PngWingImage : IWingImage
        {
            private readonly IcoImageEntry entry;
            private readonly byte[] content;

            public PngWingImage(IcoImageEntry entry, byte[] content)
            {
                this.entry = entry;
                this.content = content;
            }

            public int Size => entry.Width;

            public int ColorDepth => entry.BitDepth;

            public IImageContent Convert(ImageFormat format, int size)
            {
                throw new NotSupportedException();
            }

            public bool IsEmbeddableInIco(
                OperatingSystemIconFormat iconFormat) =>
                OperatingSystemIconFormat.Vista.Equals(iconFormat);

            public void WriteToIcoStream(Stream stream,
                OperatingSystemIconFormat iconFormat) =>
                stream.Write(content, 0, content.Length);
        }
    }
}
