/*
 * Get-DSFeatureInstanceProperty cmdlet: loads a feature instance by Guid or piped object, then
 * writes the value stored under Key in its Data dictionary.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Install;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// Provides a mechanism to retrieve the value stored against the key provided.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, FeatureInstancePropertyNoun, SupportsShouldProcess = false)]
    public class GetDSFeatureInstanceProperty : DSFeatureInstancePropertyBase
    {
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var frameworkController = DSRegistry.GetRegistry().FrameworkController;

                var instance = GetVerifiedFeatureInstance(frameworkController);
                // An absent key writes null rather than raising an error.
                string value = instance.Data.ContainsKey(this.Key) ? instance.Data[this.Key] : null;

                WriteObject(value);
            }
            catch (Exception ex)
            {
                // A missing instance ends up here as a non-terminating error, so later piped
                // instances are still processed.
                Trace.WriteLine(ex);
                ErrorRecord er = new System.Management.Automation.ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(er);
            }
        }
    }
}
