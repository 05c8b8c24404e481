using System;
using System.Management.Automation;

using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;


namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance
{
    /// <summary>
    /// Cmdlet to encrypt data as protected DFA data of a feature instance.
    /// </summary>
    [Cmdlet(VerbsSecurity.Protect, DFAConstants.ProtectedDataNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class ProtectDFAData : DSCmdletBase
    {
        /// <summary>
        /// The Instance parameter specifies the feature instance whose configuration is used to encrypt the data.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        [ValidateNotNull()]
        public IFeatureInstance Instance { get; set; }

        /// <summary>
        /// Data to be encrypted.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true)]
        [ValidateNotNullOrEmpty()]
        public string Data { get; set; }

        /// <summary>
        /// Encrypts Data with the key tied to the given instance's configuration location and
        /// writes the cipher text to the pipeline. Output from this command is meant to be read
        /// back with Unprotect using the same instance.
        /// </summary>
        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                try
                {
                    //full data path
                    var propertyPath = ((IConfigurableFeatureInstance)Instance).ConfigLocation;
                    
                    // The configuration location chooses the key, so protected values are tied to
                    // this instance.
                    var protectedData = new DFAProtectedData(propertyPath);
                    var encryptedData = protectedData.Protect(Data);

                    WriteObject(encryptedData);
                }
                catch (Exception ex)
                {
                    // The error id reads like "Protect-DSDFAData, <exception type>". An Instance
                    // that is not an IConfigurableFeatureInstance is reported here as a cast
                    // error.
                    string op = string.Format("{0}-{1}", VerbsSecurity.Protect, DFAConstants.ProtectedDataNoun);
                    ErrorRecord errorRecord = new ErrorRecord(ex, string.Format("{0}, {1}",
                        op, ex.GetType().FullName),
                        ErrorCategory.NotSpecified, null);

                    WriteError(errorRecord);
                }
            }
        }
    }
}
