using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationApi.Data.Common
{
    /// <summary>
    /// A capability starts with an empty properties dictionary, never null, so sub capabilities can
    /// be added directly after construction.
    /// </summary>
    [Serializable]
    public class DeploymentCapability
    {
        public DeploymentCapability() 
        {
            // String keys compare by ordinal case, so sub capability names that differ only in
            // letter case are kept as separate entries.
            properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// The name of the capability this management service supports.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// A dictionary of sub capabilities indexed by a sub capability name. A sub capability's
        /// value is an arbitrary string.
        /// </summary>
        public Dictionary<string, string> properties { get; set; }
    }
}
