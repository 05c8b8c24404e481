/*
 * PowerShell cmdlet Unprotect-DSDFAData that decrypts a string with a DFAProtectedData built from
 * a feature instance's ConfigLocation and writes the plain text to the pipeline. It is the
 * counterpart of ProtectDFAData, which builds DFAProtectedData the same way before calling
 * Protect.
 */
using System;
using System.Management.Automation;

using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance
{
    /// <summary>
    /// Cmdlet to decrypt protected DFA data of a feature instance.
    /// </summary>
    [Cmdlet(VerbsSecurity.Unprotect, DFAConstants.ProtectedDataNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class UnprotectDFAData : DSCmdletBase
    {
        /// <summary>
        /// The Instance parameter specifies the feature instance whose configuration is used to decrypt the data.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        [ValidateNotNull()]
        public IFeatureInstance Instance { get; set; }

        /// <summary>
        /// Encrypted data to be decrypted.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty()]
        public string Data { get; set; }

        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                try
                {
                    //full data path
                    var propertyPath = ((IConfigurableFeatureInstance)Instance).ConfigLocation;
                    
                    var protectedData = new DFAProtectedData(propertyPath);
                    var decryptedData = protectedData.Unprotect(Data);

                    WriteObject(decryptedData);
                }
                catch (Exception ex)
                {
                    // The result is the cmdlet name, "Unprotect-DSDFAData", which is then joined
                    // with the exception type, e.g. "Unprotect-DSDFAData,
                    // System.InvalidCastException".
                    string op = string.Format("{0}-{1}", VerbsSecurity.Unprotect, DFAConstants.ProtectedDataNoun);
                    ErrorRecord errorRecord = new ErrorRecord(ex, string.Format("{0}, {1}",
                        op, ex.GetType().FullName),
                        ErrorCategory.NotSpecified, null);

                    // Reported as a non-terminating error, so a pipeline keeps processing further
                    // input records.
                    WriteError(errorRecord);
                }
            }
        }
    }
}
