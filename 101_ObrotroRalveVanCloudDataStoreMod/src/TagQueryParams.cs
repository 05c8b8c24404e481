using System;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Describes a Tag operation query.
    /// </summary>
    public sealed class TagQueryParams
    {
        /// <summary>
        /// Creates an instance of <see cref="TagQueryParams"/>.
        /// </summary>
        public TagQueryParams()
        {
            // Skip 0 starts from the first record.
            Skip = 0;
            // int.MaxValue requests everything. The doc text says 0 also means all records.
            Limit = Int32.MaxValue;
        }
        /// <summary>
        /// The count limit of how many records to get (optional).\
        /// 0 will get all records.
        /// </summary>
        public Int32 Limit { get; set; }
        /// <summary>
        /// Skip the number of records starting from the beginning of the query.
        /// </summary>
        public Int32 Skip { get; set; }
    }
}
