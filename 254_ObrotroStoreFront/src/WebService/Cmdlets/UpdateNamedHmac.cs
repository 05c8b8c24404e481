using System;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFrontConfiguration.Model;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.WebService.Cmdlets
{
    /// <summary>
    /// Update a named HMAC key in a specified web service.
    /// Powershell command is Update-STFHmacKey.
    /// </summary>
    [CmdletDescription("Update a named HMAC key stored in a web service.", "Update an existing named HMAC key stored in a web service.")]
    [CmdletExample(ExampleName = "Update the existing HMAC key named 'logoffTicket' in the specified Store service.",
        ExampleCommand = "$store = $store = Get-STFStoreService -VirtualPath '/Obrotro/Store'\r\nUpdate-STFHmacKey -WebService $store -Name 'logoffTicket' -Key '6UA064hC8Dx/5/s0irY3Vc+tYUh2d6TqPMjC4Qy1NTtCwusyA39mXJTXXPuLaLI7x2wDhFDrsk0rqSqzjlV5Pw=='",
        ExampleRemarks = "Update the existing HMAC key named 'logoffTicket' in the specified Store service.")]
    [Cmdlet(VerbsData.Update, "STFHmacKey", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class UpdateNamedHmac : SDKCmdletBase
    {
        #region Constants

        /// <summary>
        /// Name of the noun in the cmdlet name.
        /// </summary>
        private const string Noun = "HmacKey";
        #endregion

        #region Parameters

        /// <summary>
        /// Gets or sets the web service.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Web Service to get the HMAC key from (Base64 encoded).")]
        [ValidateNotNull]
        public StoreFrontWebService WebService { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The name of the HMAC key.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The value of the HMAC key.")]
        [ValidateNotNullOrEmpty]
        public string Key { get; set; }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Processes the main operation of the cmdlet.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Decoding only checks that the key is valid Base64; a FormatException stops the
                // update before anything is looked up or saved.
                var buf = Convert.FromBase64String(Key);

                // Check if there is an existing Hmac already
                var existHmacKey = WebService.Hmacs.FirstOrDefault(h => h.Name.Equals(Name, StringComparison.Ordinal));
                if (existHmacKey == null)
                {
                    throw new Exception(string.Format("HMAC: {0} not found.", Name));
                }

                // The stored key is the Base64 text as entered, not the decoded bytes.
                existHmacKey.Key = Key;
                WebService.Save();
            }
            catch (Exception exception)
            {
                // Error code 21 sets Update apart from Add (22) and Remove (23) in the log.
                this.LogException(exception, 21, 2852, false);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion
    }
}
