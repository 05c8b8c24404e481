using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.obrotro.wing;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons.Ico;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    /// <summary>
    /// Adapts WING Icon objects to IImageCollection, using the same depth-then-size selection as
    /// WingImageContentCollection.
    /// </summary>
    public class WingImageCollection : IImageCollection
    {
        public WingImageCollection(IEnumerable<Icon> icons)
        {
            if (icons == null) throw new ArgumentNullException("icons");

            // Icons for which the factory returns null are dropped, so Count can be smaller than
            // the input and MetaData indexes follow the filtered list.
            Images =
                icons
                    .Select(WingImageFactory.Create)
                    .Where(image => image != null).ToList();

            var metaData = Images
                .Select((IWingImage wrapper) => new ImageMetaData
                {
                    ColorDepth = wrapper.ColorDepth,
                    Size = wrapper.Size
                })
                .ToList();

            MetaData = new ReadOnlyCollection<ImageMetaData>(metaData);
            Count = metaData.Count;
        }

        internal List<IWingImage> Images { get; set; }

        public ReadOnlyCollection<ImageMetaData> MetaData { get; private set; }

        public int Count { get; private set; }

        public IImageContent GetImage(ImageFormat desiredFormat, int desiredSize, int? desiredDepth)
        {
            int index = ChooseBestSourceImageIndex(
                MetaData,
                desiredFormat, desiredSize, desiredDepth);

            if (index == -1)
            {
                return null;
            }

            // Conversion is left to each image, so the output depends on the IWingImage
            // implementation.
            return Images[index].Convert(desiredFormat, desiredSize);
        }

        public IImageContent GetIco(OperatingSystemIconFormat targetIconFormat)
        {
            // A null result from IcoConverter is passed on as a null image, not an empty icon.
            var content = IcoConverter.CreateIcoBytes(Images, targetIconFormat);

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

            return imagesMetaData.IndexOf(imageMetaData);
        }

        /// <summary>
        /// An exact depth match takes precedence over size; without one, all images compete on size
        /// alone.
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
        /// The scores rank an exact size first, then the nearest larger source, then the nearest
        /// smaller one. For a target of 32, 48 scores 999984 and 16 scores -16.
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
