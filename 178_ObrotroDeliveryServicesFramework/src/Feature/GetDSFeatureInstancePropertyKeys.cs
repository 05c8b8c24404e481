/*
 * Get-DSFeatureInstancePropertyKeys cmdlet: loads a verified feature instance and writes the keys
 * of its Data dictionary.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Install;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    /// <summary>
    /// Provides a mechanism to retrieve the keys stored against a feature instance.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, FeatureInstancePropertyKeysNoun, SupportsShouldProcess = false)]
    public class GetDSFeatureInstancePropertyKeys : DSFeatureInstancePropertyBase
    {
        /// <summary>
        /// Private to this cmdlet and gives it the name Get-DSFeatureInstancePropertyKeys.
        /// </summary>
        private const string FeatureInstancePropertyKeysNoun = "DSFeatureInstancePropertyKeys";

        protected override void ProcessRecord()
        {
            try
            {
                var frameworkController = DSRegistry.GetRegistry().FrameworkController;

                var instance = GetVerifiedFeatureInstance(frameworkController);

                // Passing true enumerates the collection, so each key becomes a separate pipeline
                // object. Data with no entries writes nothing.
                WriteObject(instance.Data.Keys, true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                ErrorRecord er = new System.Management.Automation.ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
                WriteError(er);
            }
        }
    }
}
