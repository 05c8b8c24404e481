/*
 * Stores a framework property under Key on the registry's framework controller and then saves the
 * controller. Key must be non-empty, while Value may be null or empty and is passed unchanged to
 * SetFrameworkProperty. Errors are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Set, "DSFrameworkProperty")]
    public class SetDSFrameworkProperty : DSFrameworkPropertyBase
    {
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        /// <summary>
        /// AllowNull and AllowEmptyString let this mandatory parameter accept $null or "", so a
        /// property can be given an empty value.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true)]
        [AllowEmptyString]
        [AllowNull()]
        public string Value { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer())
            {
                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    controller.SetFrameworkProperty(this.Key, this.Value);
                    // This trace line and Save are reached only when SetFrameworkProperty did not
                    // throw, so a failed set is never saved.
                    TraceLine("Setting property '{0}' to value '{1}", this.Key, this.Value);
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
