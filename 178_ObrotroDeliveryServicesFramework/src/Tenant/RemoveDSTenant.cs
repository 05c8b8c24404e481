/*
 * Removes the tenant with the given Guid from the framework configuration and saves the change.
 * Nothing is written to the pipeline, and any failure is traced and reported as a non-terminating
 * error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    /// <summary>
    /// Remove the tenant.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, TenantNoun, SupportsShouldProcess = false)]
    public class RemoveDSTenant : DSTenantBase
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public System.Guid Id { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
                    // Id is declared as a Guid, so PowerShell converts the argument during
                    // parameter binding. Text that cannot be converted fails before ProcessRecord
                    // runs.
                    controller.RemoveTenant(Id);
                    // Save runs only after RemoveTenant returns, so a failed removal persists
                    // nothing from this call.
                    controller.Save();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                    var err = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(err);
                }
            }
        }
    }
}
