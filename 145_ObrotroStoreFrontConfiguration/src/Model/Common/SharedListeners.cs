using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFrontConfiguration.Model.Common
{
    /// <summary>
    ///     Represents all listeners that are defined in the config.
    /// </summary>
    public class SharedListeners : Dictionary<string, SharedListener>, IConfigObject
    {
        /// <summary>
        ///     Deep copies this instance.
        /// </summary>
        /// <returns>
        ///     Instance of the clone
        /// </returns>
        public SharedListeners Clone()
        {
            // Keys are copied and each listener is cloned. The default comparer makes keys
            // case-sensitive.
            var clonedDict = new SharedListeners();
            this.ForEach(dict => clonedDict.Add(dict.Key, dict.Value.Clone()));
            return clonedDict;
        }

        /// <summary>
        ///     Gets the obrotro listener.
        /// </summary>
        /// <value>
        ///     The obrotro listener.
        /// </value>
        public SharedListener ObrotroListener
        {
            get
            {
                SharedListener returnValue;
                // The lookup is case-sensitive, so a listener named in other casing is not found.
                // Returns null when absent.
                return TryGetValue("obrotroTraceListener", out returnValue) ? returnValue : null;
            }
        }
    }
}
