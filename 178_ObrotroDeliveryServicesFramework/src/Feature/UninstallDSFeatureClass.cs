using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// Uninstalls one feature class, or every installed class in dependency order (the setup's
    /// "Uninstall-DSFeatureClass -All").
    /// </summary>
    [Cmdlet(VerbsLifecycle.Uninstall, FEATURE_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class UninstallDSFeatureClass : DSFeatureClassCmdletBase
    {
        private const string SINGLE_FEATURE_PARAM_SET = "SingleFeatureClass";
        private const string ALL_FEATURES_PARAM_SET = "AllFeatureClasses";

        [Parameter(Position = 0, Mandatory = true, ParameterSetName = SINGLE_FEATURE_PARAM_SET)]
        public Guid Type { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ALL_FEATURES_PARAM_SET)]
        public SwitchParameter All { get; set; }

        protected override void ProcessRecord()
        {
            string target = this.All ? "All" : this.Type.ToString();
            if (!this.ShouldProcess(string.Format(Properties.Resources.UninstallAllFeatureClassesTarget, target)))
            {
                return;
            }

            using (this.CreateCmdletTracer(target))
            {
                try
                {
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;
                    List<Guid> classIds = this.All ? frameworkController.BuildFeatureClassUninstallList().ToList() : new List<Guid> { this.Type };

                    // The first class that can't be uninstalled stops the rest.
                    foreach (Guid classId in classIds)
                    {
                        frameworkController.UninstallFeatureClass(classId);
                        WriteVerbose(Properties.Resources.UninstallSuccess, classId);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    WriteWarning(this.All ? Properties.Resources.UninstallAllFeatureClassesFailure : Properties.Resources.UninstallFailure, target);
                    this.GiveExtraErrorMessageDetails(ex);
                    WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
