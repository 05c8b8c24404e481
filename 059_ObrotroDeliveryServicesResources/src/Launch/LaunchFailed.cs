/*
 * Launch result for a failure: an error message key and, if set, the exception behind it.
 */
using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class LaunchFailed : LaunchResult
    {
        /// <summary>
        /// Error message key
        /// </summary>
        public string MessageKey { get; set; }

        public Exception UnderlyingException { get; set; }
    }
}
