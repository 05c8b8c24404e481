/*
 * Refreshes the cloud hosted SAML Identity Provider section of an authentication service's
 * configuration file from metadata, given as either a Url or a local file. A separate updater
 * executable does the work. ProcessRecord checks the parameters, and RunMetadataUpdater starts
 * that program with three arguments: the metadata source, the configuration file path and the
 * XPath of the section to replace. The exit code the updater returns is mapped to an exception
 * with a readable message. QuoteArgument builds each command-line argument so that paths
 * containing spaces or quotes arrive intact.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.ConfigurationManager;
using System.Management.Automation;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Update the cloud hosted SAML Identity Provider configuration from metadata.", "Update the SAML Identity Provider configuration from metadata, for the specified authentication service")]
    [CmdletExample(ExampleName = "Update the cloud hosted SAML IdentityProvider configuration from a metadata url",
         ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nUpdate-STFCloudSamlIdPFromMetadata -AuthenticationService $authentication -Url 'https://adfs.host.com/FederationMetadata/2007-06/FederationMetadata.xml'",
        ExampleRemarks = "Get the Identity Provider configuration from the specified ADFS metadata Url")]
    [Cmdlet(VerbsData.Update, "STFCloudSamlIdPFromMetadata", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class UpdateSamlIdPFromMetadata : SDKCmdletBase
    {
        private const string Noun = "CloudSamlIdPFromMetadata";
        /// <summary>
        /// Exit codes of the updater program, matched in ProcessRecord's switch. ProcessNotStarted
        /// is produced locally, when Process.Start returns null, rather than by the updater.
        /// </summary>
        public const int Success = 0;
        public const int InvalidArguments = 1;
        public const int FileToUpdateNotExists = 2;
        public const int MetadataFileNotExists = 3;
        public const int FailedToReadMetadata = 4;
        public const int UrlMustBeHttps = 5;
        public const int EntityDescriptorNotFound = 6;
        public const int IdPSsoDescriptorNotFound = 7;
        public const int IdentityProviderNotFoundInUpdateDoc = 8;
        public const int NoSigningCertificatesSpecified = 9;
        public const int NoSsoBindingFound = 10;
        public const int NoResponseFromRemoteIdP = 11;
        public const int UpdateConfigurationIsInvalid = 12;
        public const int ExceptionThrown = -1;
        public const int ProcessNotStarted = -2;
        /// <summary>
        /// Third argument to the updater, locating the identityProvider element inside the
        /// configuration file to be rewritten.
        /// </summary>
        public const string IdentityProviderXPath = "/configuration/obrotro.deliveryservices/cloudForms/saml/identityProvider";



        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to import the certificate into.")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }


        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The Url of the web hosted metadata.")]
        public string Url { get; set; }


        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The path of the metadata file.")]
        public string FilePath { get; set; }


        protected override void ProcessRecord()
        {
            try
            {
                // Exactly one of Url and FilePath must be non-empty; giving neither or both is
                // rejected before any process starts.
                if (String.IsNullOrEmpty(FilePath) && String.IsNullOrEmpty(Url))
                {
                    throw new Exception("Either the Url or FilePath must be specified.");
                }

                if (!String.IsNullOrEmpty(FilePath) && !String.IsNullOrEmpty(Url))
                {
                    throw new Exception("Specify either the Url or FilePath, but not both.");
                }

                string toBeUpdated = AuthenticationService.ConfigurationFile;
                string updatedFrom = !String.IsNullOrEmpty(Url) ? Url : String.Format("file://{0}", FilePath);
                // The cmdlet itself calls no Save: the updater edits the configuration file named
                // by AuthenticationService.ConfigurationFile directly.
                var exitCode = RunMetadataUpdater(updatedFrom, toBeUpdated);
                // Success (0) and any code without a case fall through, so the cmdlet completes
                // without an error for them.
                switch (exitCode)
                {
                    case FileToUpdateNotExists:
                        throw new Exception(String.Format("The configuration file does not exist: {0}", toBeUpdated));
                    case MetadataFileNotExists:
                        throw new Exception(String.Format("The metadata file does not exist: {0}", FilePath));
                    case FailedToReadMetadata:
                        throw new Exception("Failed to read the metadata. If reading a file, ensure that the file is encoded as UTF-8.");
                    case UrlMustBeHttps:
                        throw new Exception("The metadata Url must be https");
                    case EntityDescriptorNotFound:
                        throw new Exception("The metadata was invalid. No EntityDescriptor could be found.");
                    case IdPSsoDescriptorNotFound:
                        throw new Exception("The metadata was invalid. No Identity Provider single sign-on descriptor could be found.");
                    case NoSigningCertificatesSpecified:
                        throw new Exception("The metadata was invalid. No signing certificates could be found.");
                    case NoSsoBindingFound:
                        throw new Exception("The metadata was invalid. No single sign-on bindings could be found.");
                    case IdentityProviderNotFoundInUpdateDoc:
                        throw new Exception("The configuration file to be updated was invalid. No Identity Provider could be found.");
                    case UpdateConfigurationIsInvalid:
                        throw new Exception("The configuration file to be updated was invalid.");
                    case NoResponseFromRemoteIdP:
                        throw new Exception("There was no response from the Identity Provider metadata end-point.");
                    case InvalidArguments:
                        throw new Exception("The arguments to the helper command were invalid");
                    case ExceptionThrown:
                        throw new Exception("The helper command trapped an exception");
                    case ProcessNotStarted:
                        throw new Exception("The helper command was not started");
                }
            }
            catch (Exception ex)
            {
                // Every mapped exit code lands here as well, so each failure is logged and written
                // as a non-terminating error.
                LogException(ex, (short)CmdletConstants.SamlUpdateFromMetadata, CmdletConstants.StoreFrontCategory);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }


        /// <summary>
        /// Locates the updater under the install directory read from the registry, runs it hidden
        /// and blocks until it exits. There is no timeout, so a hung updater blocks the cmdlet.
        /// </summary>
        public static int RunMetadataUpdater(string updatedFrom, string toBeUpdated)
        {
            string updaterPath = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, @"PowerShellSDK\Modules\Obrotro.StoreFront.Authentication.Cloud\Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater.exe");
            string updaterArgs = String.Format("{0} {1} {2}", QuoteArgument(updatedFrom), QuoteArgument(toBeUpdated), QuoteArgument(IdentityProviderXPath));
            var updaterStartInfo = new ProcessStartInfo
            {
                Arguments = updaterArgs,
                FileName = updaterPath,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };

            using (Process updater = Process.Start(updaterStartInfo))
            {
                if (updater == null)
                {
                    // Process.Start returns null when no new process was started, so this path
                    // reports ProcessNotStarted.
                    return ProcessNotStarted;
                }

                updater.WaitForExit();

                return updater.ExitCode;
            }
        }


        /// <summary>
        /// Quotes a value for the usual Windows argument parsing. A run of backslashes is counted
        /// and emitted only once the next character is known: before a quote it is doubled plus one
        /// escaping backslash, and before anything else it is unchanged. Example: a\"b (one
        /// backslash, one quote) becomes "a\\\"b", with three backslashes before the quote. A null
        /// value becomes an empty pair of quotes.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value ?? String.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                builder.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                builder.Append(ch);
            }

            // Trailing backslashes are doubled so the closing quote is not escaped; for example,
            // C:\dir\ becomes "C:\dir\\".
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
