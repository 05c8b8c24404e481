using System;


namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data
{
    /// <summary>
    /// Contains information about data store schema details.
    /// </summary>
    /// <remarks>
    /// The version number follows .NET conventions, that is, major and minor only.
    /// </remarks>
    public class SchemaDetailsInfo
    {
        /// <summary>
        /// Gets or sets the major version number.
        /// </summary>
        /// <value>
        /// The major version number.
        /// </value>
        public Int32 VersionMajor
        {
            // Only the major and minor parts are stored; for version 2.1, VersionMajor is 2 and
            // VersionMinor is 1.
            get; set;
        }

        /// <summary>
        /// Gets or sets the minor version number.
        /// </summary>
        /// <value>
        /// The minor version number.
        /// </value>
        public Int32 VersionMinor
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the schema details.
        /// </summary>
        /// <value>
        /// The details.
        /// </value>
        public string Details
        {
            get; set;
        }
    }
}
