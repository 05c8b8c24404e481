namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons
{
    using System;
    using System.Collections.Concurrent;

    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;

    /// <summary>
    /// A cache for images
    /// </summary>
    public class ImageCache : IImageCache
    {
        /// <summary>The cached hash to image data map</summary>
        private readonly ConcurrentDictionary<string, ImageSet> hashToImages = new ConcurrentDictionary<string, ImageSet>();

        /// <summary>
        /// Gets the content for an icon with the given thumbprint and dimensions
        /// </summary>
        /// <param name="thumbprint">The thumbprint identifying the data identical for different sizes of the icon</param>
        /// <param name="parameters">The desired image size</param>
        /// <param name="content">An enumerable of image content parameter sets and their matching data.</param>
        /// <returns>True if the thumbprint is known, else false</returns>
        public bool TryGetImage(string thumbprint, ImageParametersQuery parameters, out IImageContent content)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                // An empty thumbprint is rejected with ArgumentNullException too, not
                // ArgumentException.
                throw new ArgumentNullException("thumbprint");
            }

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            content = null;

            ImageSet images;
            if (!this.hashToImages.TryGetValue(thumbprint, out images))
            {
                return false;
            }

            content = images.GetImage(parameters);
            // A known thumbprint can still return false when no image in its set matches the
            // requested parameters.
            return content != null;
        }

        /// <summary>
        /// Ensures the image data set for the thumbprint has been created and added to the cache
        /// </summary>
        /// <param name="thumbprint">The thumbprint identifying the data identical for different sizes of the icon</param>
        /// <param name="imageDataCreator">A function to create the image data if it does not exist already.</param>
        /// <remarks>Creating the image data may not succeed or be desired in all circumstances. In this case there will be an entry for the thumpprint, but nothing in theimage data set.</remarks>
        public void EnsureImageDataSet(string thumbprint, Func<IImageCollection> imageDataCreator)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                throw new ArgumentNullException("thumbprint");
            }

            if (imageDataCreator == null)
            {
                throw new ArgumentNullException("imageDataCreator");
            }

            // The creator runs only when the thumbprint is absent, but under concurrent calls
            // ConcurrentDictionary may run it more than once and keep just one result; once added,
            // an entry is never refreshed until Clear.
            this.hashToImages.GetOrAdd(thumbprint, _ => new ImageSet(imageDataCreator()));
        }

        /// <summary>
        /// Clears all current cache image content.
        /// </summary>
        public void Clear()
        {
            this.hashToImages.Clear();
        }
    }
}
