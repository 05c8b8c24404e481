using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    /// <summary>
    /// Adapts a list of WING image contents to IImageCollection, choosing a source by colour depth
    /// then size and converting it to PNG or GIF on request.
    /// </summary>
    public class WingImageContentCollection : IImageCollection
    {
        public WingImageContentCollection(IEnumerable<WingImageContent> images)
        {
            if (images == null) throw new ArgumentNullException("images");

            // Copied into a list so that indexes into MetaData line up with indexes into Images;
            // GetImage relies on that pairing.
            Images = images.ToList();

            var metaData = Images
                .Select((WingImageContent wrapper) => new ImageMetaData
                {
                    ColorDepth = wrapper.ColorDepth,
                    Size = wrapper.Size
                })
                .ToList();

            MetaData = new ReadOnlyCollection<ImageMetaData>(metaData);
            Count = metaData.Count;
        }

        private List<WingImageContent> Images { get; set; }

        public ReadOnlyCollection<ImageMetaData> MetaData { get; private set; }

        public int Count { get; private set; }

        public IImageContent GetImage(ImageFormat desiredFormat, int desiredSize, int? desiredDepth)
        {
            var index = ChooseBestSourceImageIndex(
                MetaData,
                desiredFormat, desiredSize, desiredDepth);

            if (index == -1)
            {
                return null;
            }

            // The index came from MetaData, which was built in the same order as Images, so it
            // selects the matching source.
            return Convert(Images[index], desiredFormat, desiredSize);
        }

        public IImageContent Convert(WingImageContent image, ImageFormat format, int size)
        {
            // The only supported output formats in WING (all others throw exception) are png and gif
            if (!ImageConverter.SupportedOutputFormats.Contains(format))
            {
                throw new ArgumentOutOfRangeException("format");
            }

            // The source bytes are passed through unchanged only when both the size matches and
            // PNG is wanted; this assumes the stored content is already PNG.
            var resultContent = image.Content;

            // We need to convert if the format requested is different OR if the size requested is different.
            if (image.Size != size || format != ImageFormat.Png)
            {
                resultContent = ImageConverter.ConvertImage(resultContent, format, size);
            }

            return new ImageContent(resultContent, format);
        }

        public IImageContent GetIco(OperatingSystemIconFormat targetIconFormat)
        {
            var content = Ico.IcoConverter.CreateIcoBytes(Images.Cast<IWingImage>(), targetIconFormat);

            if (content == null) return null;

            return new ImageContent(content, ImageFormat.Ico);
        }

        private static int ChooseBestSourceImageIndex(
            IList<ImageMetaData> imagesMetaData,
            ImageFormat format,
            int size,
            int? depth)
        {
            if (imagesMetaData.Count == 0)
            {
                return -1;
            }

            // choose the best Wing-supported format to return the image in
            int desiredBitDepth = GetBestSupportedWingBitDepthForQuery(depth, format);

            var imageMetaData = FindBestImage(imagesMetaData, desiredBitDepth, size);

            // IndexOf returns the first equal entry, so when two entries compare equal the earlier
            // image is used.
            return imagesMetaData.IndexOf(imageMetaData);
        }

        /// <summary>
        /// Images with the exact target depth win even when a different depth has a closer size.
        /// For example, with a 4-bit 16px image and a 32-bit 48px image and a target of 4 bits at
        /// 48px, the 16px image is chosen.
        /// </summary>
        private static ImageMetaData FindBestImage(IList<ImageMetaData> imageMetaDatas, int bestWingSupportedBitDepth, int size)
        {
            // If there's an image of exactly the requested bit depth return it
            var candidates = imageMetaDatas.Where((i) => i.ColorDepth == bestWingSupportedBitDepth).ToArray();

            if (candidates.Any())
            {
                return FindBestSized(candidates, size);
            }

            // otherwise find some old/unknown image with no bit depth
            return FindBestSized(imageMetaDatas, size);
        }

        private static int GetBestSupportedWingBitDepthForQuery(int? depth, ImageFormat format)
        {
            // by default see if there is a 32 bit image, otherwise we need the 24 bit path
            // of converting to a background color
            int colorDepth = 32;
            if (depth != null)
            {
                // They requested a specific color depth so use that
                colorDepth = depth.Value;
            }
            else
            {
                // Fallback behavior, so really shouldnt be getting hit
                if (format == ImageFormat.Gif) colorDepth = 8;

                // NOTE: This was an error in legacy resource manager and was always searched on 24 bit depth, in fact
                // it was only ever 24 bit. Changing it to browse for 24bit will mean that existing artwork that is marked
                // as 32 bit, will fallback to the ugly conversion - but it should work much better!
                if (format == ImageFormat.Png) colorDepth = 32;
            }

            // Search for the next best supported Wing color depth
            colorDepth = colorDepth <= 8 ? 4 : 32;
            return colorDepth;
        }

        private static ImageMetaData FindBestSized(IEnumerable<ImageMetaData> imageWrappers, int desiredSize)
        {
            var sortedImages = imageWrappers.OrderByDescending((x) => CalculateSizeScore(x.Size, desiredSize));

            return sortedImages.FirstOrDefault();
        }

        /// <summary>
        /// Exact matches score highest, then larger sources (the closest larger scores best), then
        /// smaller ones (the closest smaller scores best). For a target of 32, a 48 scores 999984,
        /// a 64 scores 999968 and a 16 scores -16. This keeps downscaling ahead of upscaling and
        /// assumes size differences stay below 1000000.
        /// </summary>
        private static int CalculateSizeScore(int size, int desiredSize)
        {
            if (size == desiredSize) return int.MaxValue;
            if (size > desiredSize) return 1000000 - (size - desiredSize);
            // the size is definitely less than desired size
            return size - desiredSize;
        }
    }
}
