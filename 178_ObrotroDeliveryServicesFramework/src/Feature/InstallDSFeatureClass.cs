/*
 * Install-DSFeatureClass cmdlet: installs a feature class from a package file through the
 * framework controller. The confirmation check comes first, so a declined -WhatIf or -Confirm
 * returns before any tracer is created or the controller is loaded. Success is reported only as a
 * verbose message. Failure produces a warning naming the file, the base class's mapped detail (for
 * example already installed or missing prerequisites) and a non-terminating error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// Installs and Feature Class nupkg into the Feature Heirarchy
    /// </summary>
    [Cmdlet(VerbsLifecycle.Install, FEATURE_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class InstallDSFeatureClass : DSFeatureClassCmdletBase
    {
        /// <summary>
        /// File path
        /// </summary>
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
                // Null or empty paths are refused when the parameter is bound; this setter does
                // not check whether the file exists.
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

            // The tracer is labelled with the file name without its extension, for example "pkg"
            // for C:\drop\pkg.nupkg.
            using (this.CreateCmdletTracer(Path.GetFileNameWithoutExtension(this.File)))
            {
                try
                {
                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    frameworkController.InstallFeatureClassFromFile(this.File);

                    WriteVerbose(Properties.Resources.InstallSuccess, this.File);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    WriteWarning(Properties.Resources.InstallFailure, this.File);
                    this.GiveExtraErrorMessageDetails(ex);
                    ErrorRecord er = new System.Management.Automation.ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(er);
                }
            }
        }
    }
}
