/*
 * Reads one framework property by Key from the registry's framework controller and writes whatever
 * GetFrameworkProperty returns. Any exception, including one the controller may raise for an
 * unknown key, is traced and written as a non-terminating error.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Get, "DSFrameworkProperty")]
    public class GetDSFrameworkProperty : DSFrameworkPropertyBase
    {
        /// <summary>
        /// Key is the only positional parameter, so it takes the first unnamed argument even though
        /// its Position is 1.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var instance = DSRegistry.GetRegistry().FrameworkController;
                var value = instance.GetFrameworkProperty(this.Key);
                this.WriteObject(value);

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
