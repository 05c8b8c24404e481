using com.obrotro.wing.core;
using System.Collections.Generic;

namespace PublicAPI.coreapi
{
    /// <summary>
    /// Groups the primary farm collections that share an aggregation group identifier with one
    /// optional backup collection. All properties are settable and start null.
    /// </summary>
    public class AggregationGrouping
    {
        /// <summary>
        /// This farm grouping holds configurations of the same farm collectively.
        /// </summary>
        public string AggregationGroup
        {
            get;set;
        }
           
        /// <summary>
        /// Farm hosting apps. All the farms with the same <see cref="AggregationGroup"/> identifier will be grouped together
        /// </summary>
        public List<FarmsCollection> PrimaryFarmCollections
        {
            get; set;
        }

        /// <summary>
        /// This backup farms defines this application (as per <see cref="AggregationGroup"/> ) backup. In the event of failure on <see cref="PrimaryFarmCollections"/>, apps can be hosted on these farms.
        /// </summary>
        public FarmsCollection BackupFarms
        {
            get; set;
        }
    }
}
