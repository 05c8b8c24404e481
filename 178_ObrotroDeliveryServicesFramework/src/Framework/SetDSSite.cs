/*
 * Sets the hostbase URL of the site given by SiteId on the registry's framework controller and
 * then saves the change. Errors are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Set, "DSSite")]
    public class SetDSSite : DSCmdletBase
    {
        public const string Noun = "DSSite";

        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public long SiteId { get; set; }
        
        /// <summary>
        /// A null or empty URL is accepted and handed to SetSite as it is.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true)]
        [AllowEmptyString]
        [AllowNull()]
        public string HostbaseUrl { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    // The third argument to SetSite is always null here, so only the id and URL
                    // come from the caller.
                    controller.SetSite(this.SiteId, this.HostbaseUrl, null);
                    TraceLine("Setting site '{0}' with hostbase url '{1}", this.SiteId, this.HostbaseUrl);
                    // Save is reached only if SetSite and the trace line completed, so a failed
                    // set is not persisted.
                    controller.Save();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    ErrorRecord errorRecord = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(errorRecord);
                }
            }
        }
    }
}
