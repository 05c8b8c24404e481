using System;
using System.Collections.Generic;

namespace com.obrotro.wing.config
{
    /// <summary>
    /// The high-colour icon sizes to ask farms for, in the order given; SIZE_NONE asks for none
    /// and can't be combined with a size.
    /// </summary>
    public class HighColorIcons
    {
        public const int SIZE_NONE = 0;
        public const int SIZE_16 = 1;
        public const int SIZE_32 = 2;
        public const int SIZE_48 = 4;

        private readonly List<int> sizes = new List<int>();

        /// <summary>
        /// Adds a size; an unknown size throws ArgumentException, and a size repeated or mixed
        /// with SIZE_NONE throws InvalidOperationException.
        /// </summary>
        public void addIconSize(int size)
        {
            if (size != SIZE_NONE && size != SIZE_16 && size != SIZE_32 && size != SIZE_48)
            {
                throw new ArgumentException("Unsupported icon size: " + size);
            }
            if (sizes.Contains(size) || (sizes.Count > 0 && (size == SIZE_NONE || sizes.Contains(SIZE_NONE))))
            {
                throw new InvalidOperationException("Icon size " + size + " can't be added to " + string.Join(",", sizes));
            }
            sizes.Add(size);
        }

        /// <summary>The sizes asked for, as a mask of the SIZE_ flags.</summary>
        public int getSizes()
        {
            int mask = SIZE_NONE;
            foreach (int size in sizes)
            {
                mask |= size;
            }
            return mask;
        }

        public IList<int> getIconSizes()
        {
            return sizes.AsReadOnly();
        }
    }
}
