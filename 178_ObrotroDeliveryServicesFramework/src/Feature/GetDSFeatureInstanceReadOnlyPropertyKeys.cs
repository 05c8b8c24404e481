/*
 * Lists the keys of a verified feature instance's read-only data. The instance is obtained through
 * the inherited GetVerifiedFeatureInstance against the registry's framework controller. Failures
 * are traced and written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Install;

    [Cmdlet(VerbsCommon.Get, "DSFeatureInstanceReadOnlyPropertyKeys")]
    public class GetDSFeatureInstanceReadOnlyPropertyKeys : DSFeatureInstancePropertyBase
    {
        private const string FeatureInstancePropertyKeysNoun = "DSFeatureInstanceReadOnlyPropertyKeys";

        protected override void ProcessRecord()
        {
            try
            {
                var controller = DSRegistry.GetRegistry().FrameworkController;
                var instance = GetVerifiedFeatureInstance(controller);
                // The true flag enumerates the key collection, so each key goes down the pipeline
                // as its own object, and an empty collection writes nothing.
                this.WriteObject(instance.ReadOnlyData.Keys, true);
                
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
