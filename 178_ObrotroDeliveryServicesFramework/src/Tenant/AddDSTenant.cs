/*
 * Creates a tenant and writes the resulting FrameworkTenant to the pipeline so it can be piped
 * onward. The tenant id comes from the optional Id parameter, or from a new Guid when Id is null
 * or empty. The controller adds the tenant and then saves. Any exception, including a malformed
 * Id, is traced and turned into a non-terminating error, and in that case nothing is written to
 * the pipeline.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions;
    using Obrotro.DeliveryServices.Framework.Administration.Properties;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Tenant;

    /// <summary>
    /// Add tenant.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, TenantNoun, SupportsShouldProcess = false)]
    public class AddDSTenant : DSTenantBase
    {
        /// <summary>
        /// Gets or sets the tenat name.
        /// </summary>
        [Parameter(Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the tenat id.
        /// </summary>
        [Parameter(Mandatory = false)]
        public string Id { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    IFrameworkController controller = DSRegistry.GetRegistry().FrameworkController;
                    Guid tenantId;
                    if (string.IsNullOrEmpty(this.Id))
                    {
                        tenantId = Guid.NewGuid();
                    }
                    else
                    {
                        // new Guid(string) throws FormatException for text that is not a
                        // recognised Guid format. The catch below reports that as an error record.
                        tenantId = new Guid(this.Id);
                    }

                    FrameworkTenant tenant = controller.AddTenant(tenantId, this.Name);
                    // Save runs only after AddTenant returns, so if AddTenant throws, this call
                    // persists nothing.
                    controller.Save();
                    
                    // Return the tenant as an object, it can then be piped to another cmdlet.
                    this.WriteObject(tenant);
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
