namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Images
{
    using System;

    /// <summary>
    /// Represents configuration for the requested resource icon image format.
    /// </summary>
    public class ImageParametersQuery
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageParametersQuery"/> class.
        /// </summary>
        public ImageParametersQuery()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageParametersQuery"/> class by copying another instance.
        /// </summary>
        /// <param name="other">The other ImageParametersQuery instance.</param>
        /// <exception cref="ArgumentNullException">Argument other cannot be null.</exception>
        public ImageParametersQuery(ImageParametersQuery other)
        {
            if (other == null)
            {
                throw new ArgumentNullException();
            }

            // All three fields are copied, so the copy is Equals to its source.
            Depth = other.Depth;
            Size = other.Size;
            Format = other.Format;
        }

        /// <summary>
        /// Gets or sets the color depth of the requested image. Null for any.
        /// </summary>
        public int? Depth { get; set; }

        /// <summary>
        /// Gets or sets the edge size of the requested image. Null for any.
        /// </summary>
        public int? Size { get; set; }

        /// <summary>
        /// Gets or sets the requested image format.
        /// </summary>
        public ImageFormat Format { get; set; }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>Boolean value.</returns>
        /// <param name="obj">The obejct to be compared.</param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // This is an exact type match, not an "is" test, so a subclass instance never equals a
            // base instance and equality stays symmetric.
            if (!typeof(ImageParametersQuery).Equals(obj.GetType()))
            {
                return false;
            }

            ImageParametersQuery comparison = (ImageParametersQuery)obj;

            // Nullable Equals treats two nulls as equal, so a null Depth matches a null Depth but
            // not 32.
            return this.Format == comparison.Format &&
                   this.Depth.Equals(comparison.Depth) &&
                   this.Size.Equals(comparison.Size);
        }

        /// <summary>
        /// Returns object's hash code.
        /// </summary>
        /// <returns>The has code for this object.</returns>
        public override int GetHashCode()
        {
            // Format is shifted to bit 20, Depth to bit 10, and Size sits at bit 0. For example,
            // Format 1, Depth 32, Size 48 gives 1048576 | 32768 | 48 = 1081392. Keep every field
            // used by Equals in this hash.
            return ((int)this.Format << 20 |
                    this.Depth.GetHashCode() << 10 |
                    this.Size.GetHashCode());
        }
    }
}
