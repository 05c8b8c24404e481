using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// A container to hold the content from two lists of the same type.
    /// </summary>
    /// <typeparam name="T">The type of item being compared.</typeparam>
    public class ListDifferences<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ListDifferences{T}" /> class.
        /// </summary>
        /// <param name="added">The added items.</param>
        /// <param name="removed">The removed items.</param>
        public ListDifferences(IList<T> added, IList<T> removed)
        {
            // The lists are stored as given, without copying.
            this.Added = added;
            this.Removed = removed;
        }

        /// <summary>
        /// Gets the items that have been added to the old list.
        /// </summary>
        public IList<T> Added
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the items that have been removed from the old list.
        /// </summary>
        public IList<T> Removed
        {
            get;
            private set;
        }
    }
}
