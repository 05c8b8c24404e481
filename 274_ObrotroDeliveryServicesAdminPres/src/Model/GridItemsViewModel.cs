namespace Obrotro.DeliveryServices.Admin.Presentation.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// One grid row. Its values are in column order and are copied into the row's own list at
    /// construction.
    /// </summary>
    public class GridItemsViewModel
    {
        private readonly List<string> displayPropertyValues = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GridItemsViewModel" /> class.
        /// </summary>        
        /// <param name="displayPropertyValues">Value in each of the colums.</param>
        internal GridItemsViewModel(IEnumerable<string> displayPropertyValues)
        {
            this.displayPropertyValues.AddRange(displayPropertyValues);
        }

        /// <summary>
        /// Gets the display values pertaining to different columns.
        /// </summary>
        public List<string> DisplayPropertyValues
        {
            get
            {
                return this.displayPropertyValues;
            }
        }

        /// <summary>
        /// Gets the display value of the last column.
        /// </summary>
        public string LastPropertyValue
        {
            // Throws when the row has no values, since the index becomes -1.
            get
            {
                return this.displayPropertyValues[this.displayPropertyValues.Count - 1];
            }
        }
    }
}
