/*
 * Cmdlet that updates the SAML identity-provider part of the authentication service's
 * configuration file from SAML metadata, read from a Url or from a local file. A separate helper
 * executable does the work. RunMetadataUpdater starts it with three quoted arguments (the metadata
 * source, the configuration file path and IdentityProviderXPath), waits for it and returns its
 * exit code. ProcessRecord turns each known non-zero exit code into an exception with a readable
 * message, which the catch block logs and writes as a non-terminating error. It does not call Save
 * on the authentication service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Update the SAML Identity Provider configuration from metadata.", "Update the SAML Identity Provider configuration from metadata, for the specified authentication service")]
    [CmdletExample(ExampleName = "Update the SAML IdentityProvider configuration from a metadata url", ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nUpdate-STFSamlIdPFromMetadata -AuthenticationService $authentication -Url 'https://adfs.host.com/FederationMetadata/2007-06/FederationMetadata.xml'",
        ExampleRemarks = "Get the Identity Provider configuration from the specified ADFS metadata Url")]
    [Cmdlet(VerbsData.Update, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class UpdateSamlIdPFromMetadata : SDKCmdletBase
    {
        private const string Noun = "SamlIdPFromMetadata";

        /// <summary>
        /// Exit codes that ProcessRecord maps to messages. ExceptionThrown and ProcessNotStarted
        /// are negative, and ProcessNotStarted is returned by RunMetadataUpdater itself when no
        /// process was started.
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
        /// XPath of the identityProvider element in the configuration, passed to the helper as its
        /// third argument.
        /// </summary>
        public const string IdentityProviderXPath = "/configuration/obrotro.deliveryservices/samlForms/saml/identityProvider";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to import the certificate into.")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// Url and FilePath are both optional as parameters, but ProcessRecord requires exactly one
        /// of them.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The Url of the web hosted metadata.")]
        public string Url { get; set; }

        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The path of the metadata file.")]
        public string FilePath { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // Empty strings count as not given, so -Url '' with no FilePath is rejected here.
                if (String.IsNullOrEmpty(FilePath) && String.IsNullOrEmpty(Url))
                    throw new Exception("Either the Url or FilePath must be specified.");

                if (!String.IsNullOrEmpty(FilePath) && !String.IsNullOrEmpty(Url))
                    throw new Exception("Specify either the Url or FilePath, but not both.");

                var configurationFilePath = AuthenticationService.ConfigurationFile;
                var fileToBeUpdated = (!String.IsNullOrEmpty(Url))
                    ? Url
                    : String.Format("file://{0}", FilePath);

                // Blocks until the helper exits. The metadata source is the first argument and the
                // configuration file to update is the second.
                var exitCode = RunMetadataUpdater(fileToBeUpdated, configurationFilePath);

                // Success (0) and any code not listed fall through the switch without an
                // exception, so the cmdlet completes with no output.
                switch (exitCode)
                {
                    case FileToUpdateNotExists:
                        throw new Exception(string.Format("The configuration file does not exist: {0}", configurationFilePath));
                    case MetadataFileNotExists:
                        throw new Exception(string.Format("The metadata file does not exist: {0}", FilePath));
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
            catch (Exception e)
            {
                LogException(e, CmdletConstants.UpdateFromMetadata, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }


        /// <summary>
        /// Finds the helper executable under DSRegistry's InstallDir, builds a command line of
        /// three quoted arguments and runs it hidden without a console window. Because it is public
        /// and static, it needs no cmdlet instance.
        /// </summary>
        public static int RunMetadataUpdater(string updatedFrom, string toBeUpdated)
        {
            var commandPath = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, @"PowerShellSDK\Modules\Obrotro.StoreFront.Authentication.Saml\Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater.exe");
            // Each argument is quoted on its own, so a path or Url containing spaces, such as
            // C:\My Files\a.xml, reaches the helper as a single argument.
            var arguments = String.Format("{0} {1} {2}", QuoteArgument(updatedFrom), QuoteArgument(toBeUpdated), QuoteArgument(IdentityProviderXPath));
            var processStartInfo = new ProcessStartInfo
            {
                Arguments = arguments,
                FileName = commandPath,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            };

            using (var process = Process.Start(processStartInfo))
            {
                // Process.Start returns null when no new process was started, and that case is
                // reported as ProcessNotStarted. A failure to launch, such as a missing
                // executable, throws instead and is caught in ProcessRecord.
                if (process == null)
                {
                    return ProcessNotStarted;
                }

                // Waits for the helper so that ExitCode can be read. The using block disposes the
                // process afterwards.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Quotes one argument for the Windows command-line parsing convention, where backslashes
        /// are literal except before a double quote.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Doubles each run of backslashes that comes before a quote and escapes the quote, so
            // a\"b becomes a\\\"b and a"b becomes a\"b. Null is treated as an empty string and
            // gives the empty quoted argument "".
            var escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            // Doubles trailing backslashes so they do not escape the closing quote added next.
            // C:\dir\ becomes C:\dir\\ and is finally written as "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
