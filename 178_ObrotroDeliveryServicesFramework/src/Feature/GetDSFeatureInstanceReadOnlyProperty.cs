/*
 * Returns one value from a verified feature instance's read-only data, looked up by Key. The
 * instance comes from the inherited GetVerifiedFeatureInstance. A missing key writes null rather
 * than an error. Exceptions are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Get, "DSFeatureInstanceReadOnlyProperty")]
    public class GetDSFeatureInstanceReadOnlyProperty : DSFeatureInstancePropertyBase
    {
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var controller = DSRegistry.GetRegistry().FrameworkController;
                var instance = GetVerifiedFeatureInstance(controller);
                // ContainsKey is checked first, so a key that is absent yields null instead of
                // reaching the indexer.
                var value = instance.ReadOnlyData.ContainsKey(this.Key) ? instance.ReadOnlyData[Key] : null;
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
