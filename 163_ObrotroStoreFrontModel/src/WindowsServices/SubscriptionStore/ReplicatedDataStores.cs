using Obrotro.StoreFront.Model.WindowsServices.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System.Collections.Generic;

namespace Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore
{
    /// <remarks>You may make updates to this class, however any changes will be overwritten whenever the class is generated from the config definition file.</remarks>
    public class ReplicatedDataStores : List<ReplicatedDataStore>, IConfigObject
    {
        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public ReplicatedDataStores Clone()
        {
            // Builds a deep copy that clones each data store and keeps the list order. An empty
            // list gives an empty copy.
            var clonedRDS = new ReplicatedDataStores();

            ForEach(itm => clonedRDS.Add(itm.Clone()));

            return clonedRDS;
        }        
    }
}
