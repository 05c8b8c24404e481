/*
 * A cmdlet that hands a pipeline-supplied feature class id to AddWebFeatureBase through the
 * ClassId override. It then lets the base ProcessRecord do the work inside a tracer scope and
 * passes any exception to WriteFailure.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

namespace Obrotro.DeliveryServices.Web.Commands
{
    [Cmdlet(VerbsCommon.Add, "DSWebFeature", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddDSWebFeature : AddWebFeatureBase
    {
        private const string NounName = "DSWebFeature";

        /// <summary>
        /// IIS WebApplication feature class id
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public Guid FeatureClassId { get; set; }

        /// <summary>
        /// Gets classId from IIS Helper installer custom action data,
        /// </summary>
        public override Guid ClassId
        {
            // ClassId returns this bound FeatureClassId, so the value taken from the pipeline is
            // the id that ClassId supplies.
            get { return FeatureClassId; }
        }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                try
                {
                    base.ProcessRecord();
                }
                catch (Exception e)
                {
                    WriteFailure(e);
                }
            }
        }
    }
}
