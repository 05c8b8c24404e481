using System;
using System.Linq;
using System.Management.Automation;
using System.Security.Cryptography;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFrontConfiguration.Model;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.WebService.Cmdlets
{
    /// <summary>
    /// Create a new named HMAC key for a specified web service into the web service.
    /// Powershell command is Add-STFHmacKey.
    /// </summary>
    [CmdletDescription("Add a named HMAC key stored to a web service.", "Add a new named HMAC key stored to a web service.")]
    [CmdletExample(ExampleName = "Add a new HMAC key named 'test' into the specified Store service, with the specified key.", 
        ExampleCommand = "$store = $store = Get-STFStoreService -VirtualPath '/Obrotro/Store'\r\nAdd-STFHmacKey -WebService $store -Name 'test' -Key '6UA064hC8Dx/5/s0irY3Vc+tYUh2d6TqPMjC4Qy1NTtCwusyA39mXJTXXPuLaLI7x2wDhFDrsk0rqSqzjlV5Pw=='", 
        ExampleRemarks = "Add the new HMAC key named 'test' into the specified Store service, with the specified key.")]
    [CmdletExample(ExampleName = "Add a new HMAC key named 'test' into the specified Store service, with a randomly generated key.",
        ExampleCommand = "$store = $store = Get-STFStoreService -VirtualPath '/Obrotro/Store'\r\nAdd-STFHmacKey -WebService $store -Name 'test'",
        ExampleRemarks = "Add the new HMAC key named 'test' into the specified Store service, with a randomly generated key.")]
    [Cmdlet(VerbsCommon.Add, "STFHmacKey", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class AddNamedHmac : SDKCmdletBase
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
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Web Service to add the HMAC key to.")]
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
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The optional value of the HMAC key (Base64 encoded). If not specified then a new random value will be generated.")]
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
                // An empty or missing key is replaced by a random one, so Add always stores a key.
                if (string.IsNullOrEmpty(Key))
                {
                    Key = GenerateKey();
                }
                else
                {
                    // Decoding is only a format check: invalid Base64 throws FormatException
                    // before anything is changed, and the decoded bytes are not used.
                    var buf = Convert.FromBase64String(Key);
                }
                
                // Check if there is an existing Hmac already
                var existHmacKey = WebService.Hmacs.FirstOrDefault(h => h.Name.Equals(Name, StringComparison.Ordinal));
                if (existHmacKey != null)
                {
                    throw new Exception(string.Format("HMAC: {0} already exists.", Name));
                }

                // The change is kept in memory until Save persists the web service configuration.
                WebService.Hmacs.Add(new Hmac(Name) { Key = Key });
                WebService.Save();
            }
            catch (Exception exception)
            {
                // Errors are non-terminating, so later pipeline input is still processed.
                this.LogException(exception, 22, 2852, false);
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
