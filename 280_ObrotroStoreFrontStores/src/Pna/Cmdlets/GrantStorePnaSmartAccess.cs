/*
 * Trusts a certificate for checking signed PNA SmartAccess headers of a store. The certificate
 * comes either directly as an X509Certificate2 or from a file path, chosen by parameter set. A
 * path is resolved against the PowerShell location and loaded into a new certificate object. Its
 * thumbprint and the server name are recorded in the store's PNA trust settings through
 * PnaManagement, the store is saved, and then the certificate itself is added through
 * CertificateManagement. All of this runs only after confirmation, and failures become
 * non-terminating errors.
 */
namespace Obrotro.StoreFront.Stores.Pna.Cmdlets
{
    using System;
    using System.IO;
    using System.Management.Automation;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Properties;
    using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

    [CmdletDescription("Grant a server PNA SmartAccess", "Configures a certificate to be used for the purpose of verifying signed data supplied in PNA SmartAccess headers.", "Verifying the signed data of a PNA SmartAccess header ensures it was provided by a trusted source.")]
    [CmdletExample(ExampleName = "Grant SmartAccess", ExampleCommand = "$store = Get-STFStoreService -VirtualPath /Obrotro/Store\r\nGrant-STFStorePnaSmartAccess -StoreService $store -ServerName \"XenMobile\" -CertificatePath C:\\Certs\\cert.cer", ExampleRemarks = "Configures the certificate so it can be used for verfying signed headers.")]
    [CmdletRelatedCmdlets(typeof(RevokeStorePnaSmartAccess), typeof(GetStorePnaSmartAccess), typeof(SetStorePnaSmartAccess))]
    [Cmdlet(VerbsSecurity.Grant, GrantStorePnaSmartAccess.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class GrantStorePnaSmartAccess : SDKCmdletBase
    {
        #region Fields and Properties

        /// <summary>SmartAccess Cmdlet noun name</summary>
        public const string Noun = "StorePnaSmartAccess";

        /// <summary>
        /// These name the two parameter sets. ProcessRecord compares ParameterSetName with
        /// ParamSetPath to decide whether the certificate must first be loaded from a file.
        /// </summary>
        private const string ParamSetPath = "CertificatePathParameterSet";
        private const string ParamSetCert = "CertificateParameterSet";

        /// <summary>
        /// Gets or sets the Store.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Trust the certificate supplied for SmartAccess conditions in this Store.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets the reference string to the server (XenMobile Device Manager in 3.13)
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The name of the server requiring trust of the certificate.")]
        [ValidateNotNull]
        public string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the certificate to import and trust
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The path of certificate to import and trust.", ParameterSetName=ParamSetPath)]
        [ValidateNotNull]
        public string CertificatePath { get; set; }

        /// <summary>
        /// Gets or sets the certificate to import and trust
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The certificate to import and trust.", ParameterSetName=ParamSetCert)]
        [ValidateNotNull]
        public X509Certificate2 Certificate { get; set; }

        /// <summary>SmartAccess Cmdlet Toggle Name</summary>
        protected override string CmdletToggleName
        {
            get
            {
                return "Obrotro.StoreFront.XenMobile.SmartAccess";
            }
        }

        #endregion Fields and Properties

        #region Methods

        /// <summary>
        /// Performs execution of the command.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The confirmation target is the store's string form. ConfirmImpact is High, so
                // the default preference prompts, and declining skips every step below.
                if (ShouldProcess(StoreService.ToString()))
                {
                    // string.Equals here is an ordinal, case-sensitive comparison. It matches
                    // because PowerShell reports the set name exactly as declared.
                    if (ParameterSetName.Equals(ParamSetPath))
                    {
                        // Relative paths are resolved against the session's current PowerShell
                        // location, not the process working directory. For example, location
                        // C:\Certs with cert.cer gives C:\Certs\cert.cer.
                        string absolutePath = CertificatePath;
                        if (!Path.IsPathRooted(CertificatePath))
                        {
                            absolutePath = Path.Combine(SessionState.Path.CurrentLocation.Path, CertificatePath);
                        }

                        if (!File.Exists(absolutePath))
                        {
                            // The message carries the path as the user typed it, not the resolved
                            // one.
                            throw new FileNotFoundException(Resources.SmartAccessTrustCertNotFound, CertificatePath);
                        }

                        // This replaces the Certificate property, so the code below reads one
                        // property in both parameter sets.
                        Certificate = new X509Certificate2();
                        Certificate.Import(absolutePath);
                    }

                    PnaManagement pnaManagement = new PnaManagement(FrameworkManagement);
                    // Only the thumbprint and the server name go into the store configuration. The
                    // certificate itself is added to the certificate store below.
                    pnaManagement.TrustSmartAccessCertificate(StoreService, Certificate.Thumbprint, ServerName);

                    // The store is saved before the certificate is added. If AddCertificate
                    // throws, the saved thumbprint stays, and the catch reports the error.
                    StoreService.Save();
                    ICertificateManagement certificateManagement = new CertificateManagement();
                    certificateManagement.AddCertificate(Certificate);
                }
            }
            catch (Exception exception)
            {
                LogException(exception, 6, 2854, false);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null)); 
            }
        }
        #endregion Methods
    }
}
