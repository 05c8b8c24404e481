using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer
{

    /// <summary>
    /// A Feature Instance corresponding to a deployed Roaming Service.
    /// </summary>
    public class RoamingFeatureInstance : WebFeatureInstance
    {
        /// <summary>
        /// Creates a new instance of RoamingFeatureInstance.
        /// </summary>
        /// <param name="id">A unique name identifying the instance.</param>
        /// <param name="classType">The feature class this instance extends.</param>
        /// <param name="parent">The network deployment this instance is relative to.</param>
        /// <param name="data">The json serialized data blob associated with the class.</param>
        /// <param name="isDeployed">indicates if this instance is deployed.</param>
        /// <param name="additionalDependencies">A list of addition dependencies which is needed before uninstallation </param>
        public RoamingFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }
        
        /// <summary>
        /// Traces the given format with arguments to the TRACE infrastructure.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">The arguments.</param>
        private static void TraceLine(string format, params object[] args)
        {
            // Arguments are formatted before tracing, so a format string with unmatched braces
            // throws here.
            System.Diagnostics.Trace.WriteLine(string.Format(format, args));
        }
    }
}
