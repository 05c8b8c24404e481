using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model.Common;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class to represent the basic resource settings for the store configuration
    /// </summary>
    public class StoreResources : IConfigObject
    {
        /// <summary>
        /// A key-value pair mapping
        /// </summary>
        public ObjectDatas CommonData
        {
            get;
            set;
        }

       

        /// <summary>
        /// Makes a deep copy of this instance
        /// </summary>
        /// <returns>A deep copy of this instance</returns>
        public StoreResources Clone()
        {
            // This throws if CommonData is null, because the constructor does not create it.
            return new StoreResources { CommonData = CommonData.Clone() };
        }
    }
}
