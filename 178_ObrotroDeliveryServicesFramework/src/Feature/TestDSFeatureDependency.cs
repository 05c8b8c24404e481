/*
 * Test-DSFeatureDependancy cmdlet: asks the framework controller whether the dependencies of the
 * feature class package in File are met and writes the resulting bool. The confirmation check
 * comes first, so a declined prompt writes nothing, not false. Failures produce a warning and a
 * non-terminating error, but without the detail mapping, because this class derives directly from
 * DSCmdletBase.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    [Cmdlet(VerbsDiagnostic.Test, DsFeatureDependency, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class TestDSFeatureDependency : DSCmdletBase
    {
        /// <summary>
        /// The two literals join into DSFeatureDependancy, which gives the cmdlet the name
        /// Test-DSFeatureDependancy.
        /// </summary>
        private const string DsFeatureDependency = "DSFeature" + "Dependancy";
        private string packageFile;

        [Parameter(Position = 0, Mandatory = true)]
        public string File
        {
            get
            {
                return this.packageFile;
            }
            set
            {
                // Null or empty paths are refused when the parameter is bound, before
                // ProcessRecord runs.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.packageFile = value;
            }
        }

        protected override void ProcessRecord()
        {
            if (!this.ShouldProcess(this.File))
            {
                return;
            }

            using (this.CreateCmdletTracer(Path.GetFileNameWithoutExtension(this.File)))
            {
                try
                {
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    // An exception here is reported as an error and writes no bool at all.
                    bool test = frameworkController.TestFeatureClassDependancyFromFile(this.File);

                    WriteObject(test);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    WriteWarning(Properties.Resources.TestDependencyFailure, this.File);
                    ErrorRecord er = new System.Management.Automation.ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(er);
                }
            }
        }
    }
}
