using System;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Details of the Result of Adding or Removing the Feature from an IIS Core Service
    /// </summary>
    public class FeatureOperationResult
    {
        /// <summary>
        /// The Result of the Operation
        /// </summary>
        public Boolean Success { get; set; }

        /// <summary>
        /// The Restart state of the Operation
        /// </summary>
        public RestartNeeded Restart { get; set; }
    }
}
