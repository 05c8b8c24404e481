using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFrontConfiguration.Model.Common
{
    /// <summary>
    ///     Represents a list of (name, value) pairs for data objects
    /// </summary>
    public class ObjectDatas : List<ObjectData>, IConfigObject
    {
        /// <summary>
        ///     Deep copies this instance.
        /// </summary>
        /// <returns>Deep copied ObjectDatas</returns>
        public ObjectDatas Clone()
        {
            // Order and duplicates are kept, and each item is cloned, so edits to the copy do not
            // reach this list.
            var clonedData = new ObjectDatas();
            ForEach(cd => clonedData.Add(cd.Clone()));
            return clonedData;
        }
    }
}
