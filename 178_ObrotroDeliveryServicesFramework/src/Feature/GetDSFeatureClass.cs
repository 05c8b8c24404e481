/*
 * Get-DSFeatureClass cmdlet: looks up one installed feature class by its type Guid through the
 * framework controller and writes it to the pipeline. An empty Guid is rejected both by the setter
 * and again in ProcessRecord, and a null lookup is turned into FeatureClassNotFoundException.
 * Every failure is caught and reported as a warning, the base class's mapped detail and a
 * non-terminating error, so later pipeline input is still processed.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// This cmdlet takes a FeatureClass Type guid, and returns a feature class from the framework controller
    /// </summary>
    [Cmdlet(VerbsCommon.Get, FEATURE_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GetDSFeatureClass : DSFeatureClassCmdletBase
    {
        /// <summary>
        /// Feature Guid member variable
        /// </summary>
        private Guid featureType;

        #region Input parameters

        [Parameter(Position = 0, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public Guid Type
        {
            get
            {
                return this.featureType;
            }

            set
            {
                // The setter throws for an all-zero Guid, so such a value fails during parameter
                // binding.
                if (value == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.featureType = value;
            }
        }

        #endregion

        protected override void ProcessRecord()
        {
            try
            {
                var frameworkController = DSRegistry.GetRegistry().FrameworkController;

                if (this.Type == Guid.Empty)
                {
                    throw new ArgumentOutOfRangeException("Type");
                }

                FeatureClass tempClass = frameworkController.GetClass(this.Type);

                if (tempClass == null)
                {
                    throw new FeatureClassNotFoundException(this.Type);
                }

                WriteObject(tempClass);
            }
            catch (Exception ex)
            {
                WriteWarning(Properties.Resources.UninstallFailure, this.Type);
                // Adds the mapped detail, such as the not-installed message for
                // FeatureClassNotFoundException, after the generic warning.
                GiveExtraErrorMessageDetails(ex);
                // The error id is the exception's full type name, so callers can tell failures
                // apart by type.
                ErrorRecord er = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(er);
            }
        }
    }
}
