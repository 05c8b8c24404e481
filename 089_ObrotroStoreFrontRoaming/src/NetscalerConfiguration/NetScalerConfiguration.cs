namespace Obrotro.StoreFront.Roaming.NetscalerConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    ///     Implements methods for the correct parsing of a NetScaler remote gateway configuration file.
    /// </summary>
    /// <example>
    ///     <para>To use the FileParser:</para>
    ///     <para>
    ///         - Create an instance of the <see cref="NetScalerFileParser" /> class referring to the input file you wish to
    ///         parse.
    ///     </para>
    ///     <para>- A <see cref="NetScalerConfigurationDocument" /> instance will be returned containing the file information.</para>
    ///     <para>- Call the <see cref="ValidateNetScalerConfigurationDocument" /> method to get a list of error messages informing of anomalies:</para>
    ///     <para>
    ///         - An <b>error</b> message means that the file is invalid and will throw an <see cref="Exception" /> if called
    ///         during validation.
    ///     </para>
    ///     <para>
    ///         - A <b>warning</b> message means it's valid, but it may not be expected by the user so it is recommended to
    ///         review the message.
    ///     </para>
    ///     <para>- A <b>verbose</b> message informs of siginificant process in the parsing that the user can omit from reviewing.</para>
    ///     <para>
    ///         - In case of a <see cref="Exception" /> the process should stop as the file cannot be parsed correctly.
    ///     </para>
    /// </example>
    public class NetScalerFileParser
    {
        #region Fields

            #region Private
            
            /// <summary>
            ///     The framework management interfaces is used to verify the NetScaler URIs on import.
            /// </summary>
            private IFrameworkManagement frameworkManagement;

            /// <summary>
            ///     Configuration file manager interface.
            /// </summary>
            private readonly IConfigurationZipManager configurationZipManager;

            /// <summary>
            ///     Constant string certificatesFolder
            /// </summary>
            private const string certificatesFolder = "Certificate";

            /// <summary>
            ///     Constant string gatewayConfigFile
            /// </summary>
            private const string gatewayConfigFile = "GatewayConfig.json";

            #endregion

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="NetScalerFileParser" /> class.
        /// </summary>
        /// <param name="frameworkManagement">
        ///     The framework management interfaces is used to verify the NetScaler URIs on import.<see cref="IFrameworkManagement"/>
        /// </param>
        /// <param name="zipManager">The zip manager interface.<see cref="IConfigurationZipManager"/></param>
        public NetScalerFileParser(IFrameworkManagement frameworkManagement, IConfigurationZipManager zipManager )
        {
            if (frameworkManagement == null)
            {
                throw new ArgumentNullException("frameworkManagement");
            }

            if (zipManager == null)
            {
                throw new ArgumentNullException("zipManager");
            }

            this.configurationZipManager = zipManager;
            this.frameworkManagement = frameworkManagement;
        }

        #endregion
   
        #region Methods

            #region Public

            /// <summary>
            /// Converts a gateway configuration file into a <see cref="NetScalerConfigurationDocument"/> object
            /// </summary>
            /// <param name="filePath">Path to the file to be converted</param>
            /// <returns>The populated document</returns>
            public NetScalerConfigurationDocument ParseConfigurationZipFile(string filePath)
            {
                if (filePath == null)
                {
                    throw new ArgumentNullException("filePath");
                }

                try
                {
                    if (!File.Exists(filePath))
                    {
                        throw new FileNotFoundException(Roaming.Properties.Resources.NetscalerConfigNotFound, filePath);
                    }

                    System.Diagnostics.Trace.WriteLine(
                        string.Format("NetScalerFileParser::ParseConfigurationZipFile: Extract NSG configuration {0}.", filePath));
                    // Each call unpacks into a new GUID-named folder under the temp path, so
                    // parallel or repeated imports never share files.
                    var unpackedFilesLocation = UnpackConfigurationFile(filePath);

                    System.Diagnostics.Trace.WriteLine(
                        "NetScalerFileParser::ParseConfigurationFile: Parse json configuration file.");
                    var parsedDocument = ParseConfigurationJson(Path.Combine(unpackedFilesLocation, gatewayConfigFile));

                    System.Diagnostics.Trace.WriteLine("NetScalerFileParser::ParseConfigurationFile: Parse NSG trust certificate.");
                    var certificates = ParseX509Certificate2(unpackedFilesLocation);
                    // The certificates replace whatever the JSON set for this field, so the array
                    // holds only the files found in the Certificate folder.
                    parsedDocument.Certificates = certificates.ToArray();

                    //remove certificate files once parsed
                    Directory.Delete(unpackedFilesLocation, true);

                    return parsedDocument;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(
                        string.Format("NetScalerFileParser::ParseConfigurationZipFile: An error occurred parsing the configuration zip file. {0}.", ex));
                    throw;
                }
            }


            /// <summary>
            /// Converts gateway certificate to X509Certificate2 chain object
            /// </summary>
            /// <param name="unpackedFiles">Network path to the unpacked configuration bundle</param>
            /// <returns>The  X509Certificate2 certificate chain</returns>
            private static List<X509Certificate2> ParseX509Certificate2(string unpackedFiles)
            {
                if (unpackedFiles == null)
                {
                    throw new ArgumentNullException("unpackedFiles");
                }

                try
                {
                    var certificatesPath = Path.Combine(unpackedFiles, certificatesFolder);

                    if (!Directory.Exists(certificatesPath))
                    {
                        System.Diagnostics.Trace.WriteLine(
                            string.Format("NetScalerFileParser::ParseX509Certificate2: Certificates path {0} not found.", certificatesPath));
                        throw new Exception(Roaming.Properties.Resources.NetscalerConfigCertificateNotFound);
                    }

                    
                    // Every file in the folder is treated as a certificate, whatever its
                    // extension. A single file that cannot be imported makes the whole parse fail.
                    var configurationCertificates = Directory.GetFiles(certificatesPath);
                    
                    if (!configurationCertificates.Any())
                    {
                        System.Diagnostics.Trace.WriteLine(
                            string.Format("NetScalerFileParser::ParseX509Certificate2: No certificates not found in path {0}.", certificatesPath));
                        throw new FileNotFoundException(Roaming.Properties.Resources.NetscalerConfigCertificateNotFound, Roaming.Properties.Resources.NoCertificate);
                    }

                    var certificates = new List<X509Certificate2>();

                    foreach (var certificate in configurationCertificates)
                    {
                        // Each file becomes its own entry, in the order Directory.GetFiles returns
                        // them. Nothing here links the entries into a chain or checks trust.
                        var x509Cert = new X509Certificate2();
                        x509Cert.Import(certificate);
                        certificates.Add(x509Cert);
                    }

                    return certificates;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(
                        string.Format("NetScalerFileParser::ParseX509Certificate2: An error occurred reading the certificates {0}.", ex));
                    throw;
                }
            }

            /// <summary>
            ///     Converts a gateway configuration json file into a <see cref="NetScalerConfigurationDocument" />
            ///     object
            /// </summary>
            /// <param name="filePath">Path of the json configuration file to be converted</param>
            /// <returns>The populated document</returns>
            public NetScalerConfigurationDocument ParseConfigurationJson(string filePath)
            {
                if (filePath == null)
                {
                    throw new ArgumentNullException("filePath");
                }

                try
                {
                    if (!File.Exists(filePath))
                    {
                        throw new FileNotFoundException(Roaming.Properties.Resources.NetscalerConfigEntriesNotFound, filePath);
                    }

                    // Read configuration json file. 
                    using (var reader = new FileStream(filePath, FileMode.Open))
                    {
                        var jsonSerialiser = new DataContractJsonSerializer(typeof(NetScalerConfigurationDocument));
                        var parsedDocument = (NetScalerConfigurationDocument)jsonSerialiser.ReadObject(reader);

                        // A document with no Gateways, or a gateway with no Stas, makes this loop
                        // throw rather than skip. So the validation's null checks are only reached
                        // for documents that did not come through here.
                        foreach (var gateway in parsedDocument.Document.Gateways)
                        {
                            foreach (var sta in gateway.Stas)
                            {
                                var currentUri = new Uri(sta.Url);
                                sta.Url = new Uri(new Uri(currentUri.GetLeftPart(UriPartial.Authority)), "/scripts/ctxsta.dll").AbsoluteUri;
                            }
                        }

                        return parsedDocument;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(
                        string.Format("NetScalerFileParser::ParseConfigurationJson: An error occurred parsing the json file {0}.", ex));
                    throw;
                }
            }

            /// <summary>
            ///     Validates a <see cref="NetScalerConfigurationDocument" /> and returns a list of <see cref="DocumentValidation" />
            ///     messages
            /// </summary>
            /// <param name="nsgDocument">Target NetScalerConfigurationDocument to validate</param>
            /// <param name="validateGatewayCertificates">If true validates 'VServer' CertificateThumbprints field</param>
            /// <returns>A list of messages informing anomalies founded in the file</returns>
            /// <exception cref="ArgumentNullException">Exception thrown if the NetScalerConfigurationDocument is null</exception>
            public List<DocumentValidation> ValidateNetScalerConfigurationDocument(NetScalerConfigurationDocument nsgDocument, bool validateGatewayCertificates = false)
            {
                var msgs = new List<DocumentValidation>();

                if (nsgDocument == null)
                {
                    throw new ArgumentNullException("nsgDocument");
                }

                // This value is never used below. The matching above calls GetDefaultHostBaseUrl
                // again for each gateway.
                var hostBaseUrl = this.frameworkManagement.GetDefaultHostBaseUrl().Host;

                // no Gateways defined to apply to this server
                if (nsgDocument.Document.Gateways == null ||
                    !nsgDocument.Document.Gateways.Any(gw => gw.GatewayIsForServer(this.frameworkManagement.GetDefaultHostBaseUrl())))
                {
                    nsgDocument.Document.Gateways = new Gateway[0];
                    throw new Exception(Roaming.Properties.Resources.NoGatewaysFoundInFile);
                }

                foreach (var gateway in nsgDocument.Document.Gateways)
                {
                    // A gateway with no ticket authorities is reported as verbose only and is
                    // still accepted, since it can still serve authentication.
                    if (gateway.Stas == null || !gateway.Stas.Any())
                    {
                        msgs.Add(new DocumentValidation(
                            string.Format(Roaming.Properties.Resources.GatewayNoStaInFile, gateway.Address),
                            DocumentValidationSeverity.Message));
                    }

                    if (validateGatewayCertificates)
                    {
                        // This only runs when the caller asks for it; ReadNetScalerConfiguration
                        // uses the default of false. Certificates must have been filled in first,
                        // because a null array would throw inside Any.
                        if (!this.ValidateGatewayCertificates(gateway, nsgDocument.Certificates))
                        {
                            msgs.Add(new DocumentValidation(
                            string.Format("{0} Address: {1}", Roaming.Properties.Resources.InvalidGatewayCertificate, gateway.Address),
                            DocumentValidationSeverity.Message) { Severity = DocumentValidationSeverity.Error });
                        }
                    }
                }
                
                var validationResultData = new Dictionary<string, string>();
                // Every key and value the model reports becomes a warning, even when the overall
                // result is valid. The same dictionary is attached to the final error so the
                // caller can inspect the failing fields.
                var validationResult = nsgDocument.Validate(validationResultData);

                foreach (var item in validationResultData)
                {
                    msgs.Add(new DocumentValidation(string.Format("Key: '{0}', Value: '{1}'",item.Key, item.Value), DocumentValidationSeverity.Message)
                    {
                        Severity = DocumentValidationSeverity.Warning
                    });
                }

                if (!validationResult)
                {
                    msgs.Add(new DocumentValidation(
                        Roaming.Properties.Resources.InvalidNetScalerFileFormat,
                        DocumentValidationSeverity.Message) { Severity = DocumentValidationSeverity.Error, Data = validationResultData });
                }

                return msgs;
            }

            /// <summary>
            /// Validate Gateway certificates exists in the configuration file
            /// </summary>
            /// <param name="gateway">Target gateway to validate</param>
            /// <param name="certificates">Certificate chain provided in the configuration file</param>
            /// <returns>true if gateway certificate is found in the configuration document, false otherwise</returns>
            private bool ValidateGatewayCertificates(Gateway gateway, X509Certificate2[] certificates)
            {
                var gatewayThumbprints = gateway.CertificateThumbprints;

                foreach (var gatewayThumbprint in gatewayThumbprints)
                {
                    // One matching thumbprint is enough, and the comparison ignores case. A
                    // gateway with an empty thumbprint list always fails, and a null list throws.
                    if (certificates.Any(certificate => gatewayThumbprint.Equals(certificate.Thumbprint, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return true;
                    }
                }

                return false;
            }

            #endregion

            #region Private

            /// <summary>
            /// Unpacks the configuration file provided into a new temporary directory
            /// </summary>
            /// <param name="sourceFilepath">Configuration file path</param>
            /// <returns>The path of the directory holding the unpacked files.</returns>
            private string UnpackConfigurationFile(string sourceFilepath)
            {
                if (sourceFilepath == null)
                {
                    throw new ArgumentNullException("sourceFilepath");
                }

                // FileInfo is used only to get a full path; nothing is created here. Creating the
                // directory is left to the zip manager.
                var destinationDirectory = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
                this.configurationZipManager.Upzip(sourceFilepath, destinationDirectory.FullName);

                return destinationDirectory.FullName;
            }

            #endregion

        #endregion
    }

    /// <summary>
    /// StaManagement
    /// </summary>
    public class StaManagement
    {
        /// <summary>
        /// The STA request client.
        /// </summary>
        private readonly IRequestSta staRequestClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="StaManagement" /> class.
        /// </summary>
        /// <param name="requestSta">Target <see cref="IRequestSta"/>.</param>
        public StaManagement(IRequestSta requestSta)
        {
            // A null client is not rejected here. It only fails once ResolveStas is enumerated.
            this.staRequestClient = requestSta;
        }

        /// <summary>
        /// Validate STA urls reachability
        /// </summary>
        /// <param name="staDetails">List of STA urls to be resolved</param>
        /// <returns> A list of <see cref="StaValidationStatus"/> messages indicating the STA url resolution status</returns>
        public IEnumerable<StaValidationStatus> ResolveStas(List<Sta> staDetails)
        {
            if (staDetails == null)
            {
                throw new ArgumentNullException("staDetails");
            }

            System.Diagnostics.Trace.WriteLine("StaManagement::ResolveStas");
            foreach (Sta staEntry in staDetails)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("StaManagement::ResolveStas: Authority {0}, Url {1}", staEntry, staEntry.Url));
                // The loop is lazy: each authority is contacted only when the caller enumerates
                // that item. If the result is enumerated twice, every request is sent again.
                StaValidationStatus resolutionInfo = this.staRequestClient.TryResolveStaUrl(staEntry.Url, staEntry.Id);

                if (resolutionInfo.IsValid)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("StaManagement::ResolveStas: Authority {0}, Url {1} resolved.", staEntry, staEntry.Url));
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("StaManagement::ResolveStas: Authority {0}, Url {1} failed to resolve. {2}", staEntry, staEntry.Url, resolutionInfo.ResultCode));
                }

                yield return resolutionInfo;
            }
        }
    }
}
