using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer
{
    /// <summary>
    /// Registers an Add cmdlet under the shared roaming noun, so the same noun must be used by any
    /// sibling cmdlets for the feature.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, RoamingConstants.RoamingNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSRoaming : AddWebFeatureBase
    {
        /// <summary>
        /// Gets the Registered identifier of the Feature Module this Cmdlet installs.
        /// </summary>
        /// <value>
        /// The Id of the Feature Class this Cmdlet installs.
        /// </value>
        public override Guid ClassId
        {
            get { return RoamingConstants.RoamingClassId; }
        }

        /// <summary>
        /// Performs the ProcessRecord by invoking to the base class's ProcessRecord implementation.
        /// </summary>
        protected override void ProcessRecord()
        {
            // The tracer is disposed on every path, including when the base call fails.
            using (CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception ex)
                {
                    // Exceptions are reported through WriteFailure rather than rethrown, so the
                    // pipeline sees a failure record instead of a terminating exception.
                    WriteFailure(ex);
                }
            }
        }
    }
}
