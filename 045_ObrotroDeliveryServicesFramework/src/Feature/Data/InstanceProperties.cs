using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Data
{
    /// <summary>
    /// Holds the properties for a feature instance
    /// </summary>
    public class InstanceProperties
    {
        /// <summary>
        /// Creates a new instance of <see cref="InstanceProperties"/>
        /// </summary>
        public InstanceProperties()
            : this(null, null, null)
        { }

        /// <summary>
        /// Creates a new instance of <see cref="InstanceProperties"/>
        /// </summary>
        /// <param name="data">Instance data</param>
        public InstanceProperties(Dictionary<string, string> data)
            : this(data, null, null)
        { }

        /// <summary>
        /// Creates a new instance of <see cref="InstanceProperties"/>
        /// </summary>
        /// <param name="data">Instance data</param>
        /// <param name="readOnlyData">Instance read only data</param>
        public InstanceProperties(Dictionary<string, string> data, ReadOnlyDictionary<string, string> readOnlyData)
            : this(data, readOnlyData, null)
        { }

        /// <summary>
        /// Creates a new instance of <see cref="InstanceProperties"/>
        /// </summary>
        /// <param name="data">Instance data</param>
        /// <param name="readOnlyData">Instance read only data</param>
        /// <param name="parameterData">User input parameter(s) provided for action execution</param>
        public InstanceProperties(Dictionary<string, string> data, ReadOnlyDictionary<string, string> readOnlyData, ReadOnlyDictionary<string, string> parameterData)
        {
            // Null arguments become empty collections, so after construction none of the three
            // properties is null. The collections passed in are kept by reference, not copied.
            // FeatureInstanceBase makes its own copies of InstanceData and ParameterData.
            InstanceData = data ?? new Dictionary<string, string>();
            // Defaulting to empty lets readers use ContainsKey or TryGetValue without a null check
            // first.
            ReadOnlyData = readOnlyData ?? new ReadOnlyDictionary<string, string>();
            ParameterData = parameterData ?? new ReadOnlyDictionary<string, string>();
        }

        /// <summary>
        /// Instance data for the feature instance
        /// </summary>
        public Dictionary<string, string> InstanceData { get; protected set; }

        /// <summary>
        /// Read only data for the feature instance
        /// </summary>
        public ReadOnlyDictionary<string, string> ReadOnlyData { get; protected set; }

        /// <summary>
        /// Paramater data for the feature instance passed.
        /// </summary>
        public ReadOnlyDictionary<string, string> ParameterData { get; protected set; }
    }
}
