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
    /// Remove a named HMAC key from a specified web service.
    /// Powershell command is Remove-STFHmacKey.
    /// </summary>
    [CmdletDescription("Remove a named HMAC key stored from a web service.", "Remove an existing named HMAC key stored from a web service.")]
    [CmdletExample(ExampleName = "Remove an existing HMAC key named 'test' from the specified Store service.",
        ExampleCommand = "$store = $store = Get-STFStoreService -VirtualPath '/Obrotro/Store'\r\nRemove-STFHmacKey -WebService $store -Name 'test'",
        ExampleRemarks = "Remove the existing HMAC key named 'test' from the specified Store service.")]
    [Cmdlet(VerbsCommon.Remove, "STFHmacKey", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class RemoveNamedHmac : SDKCmdletBase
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
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Web Service to remove the HMAC key from.")]
        [ValidateNotNull]
        public StoreFrontWebService WebService { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The name of the HMAC key.")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Processes the main operation of the cmdlet.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Removing a name that is not present is reported as an error rather than being
            // ignored.
            try
            {
                // Check if there is an existing Hmac already
                var existHmacKey = WebService.Hmacs.FirstOrDefault(h => h.Name.Equals(Name, StringComparison.Ordinal));
                if (existHmacKey == null)
                {
                    throw new Exception(string.Format("HMAC: {0} not found.", Name));
                }

                // The matched instance is removed and then saved; nothing is persisted if the name
                // was not found.
                WebService.Hmacs.Remove(existHmacKey);
                WebService.Save();
            }
            catch (Exception exception)
            {
                // Error code 23 is used here, while Add uses 22 and Update uses 21.
                this.LogException(exception, 23, 2852, false);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Generate Hmac Key in using Crypto NRG
        /// </summary>
        private static string GenerateKey()
        {
            // A cryptography provider registered under "ObrotroStoreFrontRNG" is used if
            // CryptoConfig returns one; otherwise the default RNGCryptoServiceProvider is used.
            using (var rngCsp =
                (CryptoConfig.CreateFromName("ObrotroStoreFrontRNG") as RandomNumberGenerator) ??
                new RNGCryptoServiceProvider())
            {
                // 64 random bytes encode to an 88-character Base64 string.
                var randomBytes = new byte[64];
                rngCsp.GetBytes(randomBytes);
                return Convert.ToBase64String(randomBytes);
            }
        }

        #endregion
    }
}
