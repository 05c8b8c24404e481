/*
 * Implements a PowerShell cmdlet that reads an exported gateway configuration zip into a
 * NetScalerConfigurationDocument and reports problems found in it. ProcessRecord builds a
 * NetScalerFileParser over the framework management object and a zip manager bound to an
 * extraction tool in the install directory. It resolves the supplied path, parses the package and
 * writes the document to the pipeline. It then validates the document and turns each validation
 * message into verbose, warning or error output. Any exception from parsing, validation or an
 * Error-severity message is caught once, logged and reported as a non-terminating error record.
 */
namespace Obrotro.StoreFront.Roaming.NetscalerConfiguration.Cmdlets
{
    using System;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// Cmdlet to read a remote access gateway configuration bundle file
    /// </summary>
    [CmdletDescription("Read a NetScaler remote access configuration", "Reads a NetScaler remote access configuration package into a NetScalerConfigurationDocument object to be imported into StoreFront.", Notes = "Configuration files are exported from NetScaler Gateway in .zip file format.")]
    [CmdletExample(ExampleName = "Read configuration package", ExampleCommand = @"$netscalerConfiguration = Read-STFNetScalerConfiguration –Path C:\NSG\Configuration.zip", ExampleRemarks = "The populated object can be supplied to the related cmdlets for validation and import.", ExampleOutput = @"Certificate : [Subject]
CN=Example Certificate

[Issuer]
  CN=Example NetScaler certificate

[Serial Number]
  26E230B95A8FC3BA49E5A59C8026473E

[Not Before]
  27/02/2013 09:41:26

[Not After]
  31/12/2039 23:59:59

[Thumbprint]
  96FA87705E10654AAF0A7E88BB46A7D77DC154CA

Version     : 1.0
Time        : 2016-01-25T15:37:22.34
Document    : Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.Document")]
    [CmdletExample(ExampleName = "Read configuration package with verbose messaging", ExampleCommand = @"Read-STFNetScalerConfiguration –Path C:\NSG\Configuration.zip -Verbose", ExampleRemarks = "The populated object can be supplied to the related cmdlets for validation and import. Messages related to the import are output to the console", ExampleOutput = @"Certificate : [Subject]
CN=Example Certificate

[Issuer]
  CN=Example NetScaler certificate

[Serial Number]
  26E230B95A8FC3BA49E5A59C8026473E

[Not Before]
  27/02/2013 09:41:26

[Not After]
  31/12/2039 23:59:59

[Thumbprint]
  96FA87705E10654AAF0A7E88BB46A7D77DC154CA

Version     : 1.0
Time        : 2016-01-25T15:37:22.34
Document    : Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.Document

VERBOSE: The gateway id us.gateway.example:443 has no Secure Ticket Authorities defined so can only be used for
authentication.
VERBOSE: The gateway id uk.gateway.example:443 has no Secure Ticket Authorities defined so can only be used for
authentication.")]
    [CmdletExample(ExampleName = "Read configuration package", ExampleCommand = @"$ImportedGateways = Read-STFNetScalerConfiguration -path ""$env:USERPROFILE\desktop\GatewayConfig.zip"" 
                           $ImportedGateways.Document.Gateways", ExampleRemarks = "The populated object can be inspected as shown to list all the gateway definitions. Messages related to the import are output to the console", ExampleOutput = @"GatewayMode            : CVPN
                          CallbackUrl            :
                          GslbAddressUri         : https://gateway.domain.com/
                          AddressUri             : https://ukgateway.domain.com/
                          Address                : https://ukgateway.domain.com:443
                          GslbAddress            : https://gateway.domain.com.com:443
                          VipAddress             : 10.0.0.1
                          Stas                   : {STA298854503, STA909374257, STA443006025, STA490101972...}
                          StaLoadBalance         : True
                          CertificateThumbprints : {F549AFAA29EBF61E8709F2316B3981AD503AF387}
                          GatewayAuthType        : Domain
                          GatewayEdition         : Enterprise
                          ReceiverForWebSites    : {Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.ReceiverForWebSite}

                          GatewayMode            : CVPN
                          CallbackUrl            :
                          GslbAddressUri         : https://gateway.domain.com/
                          AddressUri             : https://ukgateway.domain.com/
                          Address                : https://ukgateway.domain.com:443
                          GslbAddress            : https://gateway.domain.com.com:443
                          VipAddress             : 10.0.0.2
                          Stas                   : {STA298854503, STA909374257, STA443006025, STA490101972...}
                          StaLoadBalance         : True
                          CertificateThumbprints : {F549AFAA29EBF61E8709F2316B3981AD503AF387}
                          GatewayAuthType        : DomainAndRSA
                          GatewayEdition         : Enterprise
                          ReceiverForWebSites    : {Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.ReceiverForWebSite}")]
    [CmdletExample(ExampleName = "Read configuration package", ExampleCommand = @"$ImportedGateways = Read-STFNetScalerConfiguration -path ""$env:USERPROFILE\desktop\GatewayConfig.zip"" -GatewayIndex 0 
                           $ImportedGateways.Document.Gateways[0]", ExampleRemarks = "The populated object can be inspected as shown to show an individual gateway definition. Messages related to the import are output to the console", ExampleOutput = @"GatewayMode            : CVPN
                          CallbackUrl            :
                          GslbAddressUri         : https://gateway.domain.com/
                          AddressUri             : https://ukgateway.domain.com/
                          Address                : https://ukgateway.domain.com:443
                          GslbAddress            : https://gateway.domain.com.com:443
                          VipAddress             : 10.0.0.1
                          Stas                   : {STA298854503, STA909374257, STA443006025, STA490101972...}
                          StaLoadBalance         : True
                          CertificateThumbprints : {F549AFAA29EBF61E8709F2316B3981AD503AF387}
                          GatewayAuthType        : Domain
                          GatewayEdition         : Enterprise
                          ReceiverForWebSites    : {Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration.ReceiverForWebSite}")]
    [CmdletRelatedCmdlets(typeof(TestSecureTicketAuthority))]
    [Cmdlet(VerbsCommunications.Read, "STFNetScalerConfiguration")]
    [OutputType(typeof(NetScalerConfigurationDocument))]
    public class ReadNetScalerConfiguration : SDKCmdletBase
    {
        /// <summary>
        /// The cmdlet toggle.
        /// </summary>
        protected override string CmdletToggleName
        {
            get
            {
                return "Obrotro.StoreFront.Roaming.NetScalerConfiguration";
            }
        }

        /// <summary>
        /// The cmdlet noun.
        /// </summary>
        public const string Noun = "NetScalerConfiguration";

        #region Properties
        /// <summary>
        /// Gets or sets the configuration file path.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The NetScaler configuration file path.")]
        [ValidateNotNull]
        public string Path { get; set; }

        #endregion

        #region IDS.SDKCmdletBase

        /// <summary>
        /// Process the import file record
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The extraction tool path is built from the install directory read from the
                // registry, so the cmdlet depends on that registry entry. The parser unpacks the
                // package into a new temporary folder and deletes it after reading the JSON and
                // certificates.
                var converterTool = System.IO.Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, @"Management\ConfigurationZipManager.exe");
                // A new parser is created for each record, so nothing is shared between piped
                // inputs.
                var parser = new NetScalerFileParser(this.FrameworkManagement, new DefaultZipManager(converterTool));

                var filePath = this.Path;

                // A relative path is resolved against the PowerShell session location, not the
                // process working directory, because the two can differ inside a session.
                if ( !System.IO.Path.IsPathRooted(this.Path) )
                {
                    // For example, Configuration.zip with the session location C:\NSG becomes
                    // C:\NSG\Configuration.zip.
                    filePath = System.IO.Path.Combine(this.SessionState.Path.CurrentLocation.Path, filePath);
                }

                // GetFullPath normalises segments such as "..\" before the parser checks that the
                // file exists. If it does not, the parser throws FileNotFoundException, which
                // reaches the catch below.
                var parsedDocument = parser.ParseConfigurationZipFile(System.IO.Path.GetFullPath(filePath));
                // The document is written before validation runs, so a caller still receives the
                // object even when validation then reports an error for the same record.
                this.WriteObject(parsedDocument);

                // Certificate thumbprint checks are off here because of the default argument.
                // Validation can throw by itself when no gateway in the document applies to this
                // server's default host base URL, and that exception is handled by the same catch.
                var msgs = parser.ValidateNetScalerConfigurationDocument(parsedDocument);
                
                // Messages are ordered by severity so that all verbose and warning output is shown
                // before the first error ends processing. This relies on the enum declaring
                // Message, then Warning, then Error in ascending order.
                foreach (var msg in msgs.OrderBy(msg => msg.Severity))
                {
                    // Severities that no case handles produce no output.
                    switch (msg.Severity)
                    {
                       case DocumentValidationSeverity.Message:
                            // Verbose text only appears when the caller asks for it, for example
                            // with -Verbose, as in the cmdlet's example output.
                            this.WriteVerbose(msg.Message);
                            break;
                       case DocumentValidationSeverity.Warning:
                            this.WriteWarning(msg.Message);
                            break;
                       case DocumentValidationSeverity.Error:
                            // Only the first Error message after sorting is raised, so any further
                            // errors in the list are never reported.
                            var exception = new Exception(msg.Message);
                            
                            // Data is set on the format-validation error, where it carries the
                            // key/value pairs that the document's own Validate produced. Those
                            // pairs were also emitted earlier as individual warnings.
                            if (msg.Data != null)
                            {
                                this.WriteWarning(Roaming.Properties.Resources.CheckInnerException);
                                // The fields are attached under the "Fields" key of the
                                // exception's Data. The wrapping at the end keeps this exception
                                // as the inner exception, so callers can find the fields there, as
                                // the preceding warning suggests.
                                exception.Data.Add("Fields", msg.Data);
                            }

                            throw exception;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged through the base class and traced before it is reported,
                // so diagnostics are kept even if the caller suppresses the error.
                this.LogException(ex, 5, 2859, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, ex));
                // WriteError is non-terminating, so with piped paths the cmdlet goes on to the
                // next record instead of stopping the pipeline. The error id is the full type name
                // of the original exception, and that exception is kept as the inner exception.
                this.WriteError(new ErrorRecord(new Exception(string.Format(Roaming.Properties.Resources.ConfigurationImportError, ex.Message), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        #endregion
    }
}
