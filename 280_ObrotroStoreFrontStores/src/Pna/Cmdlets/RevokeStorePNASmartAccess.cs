namespace Obrotro.StoreFront.Stores.Pna.Cmdlets
{
    using System;
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// This cmdlet removes a trust relationship with a Server or Thin Client by removing the
    /// ability to verify SmartAccess conditions which make up the header. 
    /// </summary>
    [CmdletDescription("Revoke a server PNA SmartAccess",
       "Removes the certificate to be used for the purpose of verifying signed data supplied in PNA SmartAccess headers. The server and certificate will no longer be able to use SmartAccess.",
       "Verifying the signed data of a PNA SmartAccess header ensures it was provided by a trusted source.")]
    [CmdletExample(
       ExampleName = "Revoke SmartAccess by server name",
       ExampleCommand = @"$store = Get-STFStoreService -VirtualPath /Obrotro/Store
Revoke-STFStorePnaSmartAccess -StoreService $store -ServerName ""XenMobile""",
       ExampleRemarks = "Revoke the server trust so it can no longer use SmartAccess.")]
    [CmdletExample(
       ExampleName = "Revoke SmartAccess by thumbprint",
       ExampleCommand = @"$store = Get-STFStoreService -VirtualPath /Obrotro/Store
Revoke-STFStorePnaSmartAccess -StoreService $store -CertificateThumbprint ""DFD2952373DAF788B494A3BB4AD45108760D5156""",
       ExampleRemarks = "Revoke the server trust using the specified certificate so it can no longer use SmartAccess.")]
    [CmdletRelatedCmdlets(typeof(GrantStorePnaSmartAccess), typeof(GetStorePnaSmartAccess), typeof(SetStorePnaSmartAccess))]
    [Cmdlet(VerbsSecurity.Revoke, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RevokeStorePnaSmartAccess : SDKCmdletBase
    {
        /// <summary>
        /// The noun for this cmdlet.
        /// </summary>
        public const string Noun = "StorePnaSmartAccess";

        /// <summary>
        /// Conditions object parameter set.
        /// </summary>
        private const string ConditionsParamSet = "ConditionsObjectParamSet";

        /// <summary>
        /// ServerName parameter set.
        /// </summary>
        private const string ServerNameParamSet = "ServerNameParameterSet";

        /// <summary>
        /// Certificate thumbprint parameter set.
        /// </summary>
        private const string CertificateParamSet = "CertificateParameterSet";

        /// <summary>
        /// All parameter set.
        /// </summary>
        private const string CertificateAllParamSet = "CertificateAllParameterSet";

        /// <summary>
        /// Gets the cmdlet toggle name.
        /// </summary>
        protected override string CmdletToggleName
        {
            get
            {
                // This toggle name is returned to the base class, which uses it to gate this
                // cmdlet.
                return "Obrotro.StoreFront.XenMobile.SmartAccess";
            }
        }

        /// <summary>
        /// Gets or sets the Store service.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Revoke the certificate used for SmartAccess condition header verification in this Store.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets the server name of the 
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = RevokeStorePnaSmartAccess.ServerNameParamSet, HelpMessage = "The name of the server with a certificate requiring revocation.")]
        [ValidateNotNull]
        public string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the certificate thumbprint of the certificate being revoked.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = RevokeStorePnaSmartAccess.CertificateParamSet, HelpMessage = "The thumbprint of the certificate requiring revocation.")]
        [ValidateNotNull]
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// Gets or sets the TrustedServerCertificates
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The AccessConditionTrust object requiring revocation.", ParameterSetName = RevokeStorePnaSmartAccess.ConditionsParamSet)]
        [ValidateNotNull]
        public AccessConditionsTrust AccessConditionsTrust { get; set; }

        /// <summary>
        /// Gets or sets All
        /// </summary>
        [Parameter(Position = 4, Mandatory = true, ValueFromPipeline = false, HelpMessage = "Remove all server certificates used .", ParameterSetName = RevokeStorePnaSmartAccess.CertificateAllParamSet)]
        public SwitchParameter All { get; set; }

        /// <summary>
        /// Implements ProcessRecord method of the Cmdlet base.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // ShouldProcess is declared with ConfirmImpact High, so PowerShell asks for
                // confirmation by default unless -Confirm:$false is passed.
                if (this.ShouldProcess(this.StoreService.ToString()))
                {
                    // Checking the parameter set as well as All means that passing -All:$false
                    // matches this set but removes nothing here. It then falls through to a single
                    // removal with a null thumbprint and a null server name.
                    if (this.ParameterSetName.Equals(RevokeStorePnaSmartAccess.CertificateAllParamSet) && this.All)
                    {
                        // Revoking a trust changes the trusts collection, so the loop walks a
                        // cloned snapshot instead of the live collection. Each entry is then
                        // removed by server name alone, with a null thumbprint.
                        foreach (AccessConditionsTrust accessConditionsTrust in (Collection<AccessConditionsTrust>)this.StoreService.PNA.AccessConditionsTrustSettings.AccessConditionsTrusts.Clone())
                        {
                            this.RemoveServerCertificate(this.StoreService, null, accessConditionsTrust.ServerName);
                        }

                        // The -All path returns here, so it never reaches the single-removal call
                        // below.
                        return;
                    }

                    if (this.ParameterSetName.Equals(RevokeStorePnaSmartAccess.ConditionsParamSet))
                    {
                        // A trust object is reduced to its server name, so it is removed the same
                        // way as the server-name parameter set. The thumbprint is still null in
                        // this set.
                        this.ServerName = this.AccessConditionsTrust.ServerName;
                    }

                    // In each set only one of thumbprint and server name is bound, and the other
                    // stays null. The management call finds the certificate from whichever one is
                    // given.
                    this.RemoveServerCertificate(this.StoreService, this.CertificateThumbprint, this.ServerName);
                }
            }
            catch (Exception e)
            {
                // Any failure, including one partway through -All, is logged and turned into a
                // non-terminating error. Trusts already revoked before the failure stay revoked.
                this.LogException(e, CmdletConstants.Pna, CmdletConstants.StoreFrontCategory);
                this.WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Contains logic for handling parameter sets.
        /// </summary>
        /// <param name="storeService">The store service object we are using.</param>
        /// <param name="certificateThumbprint">The thumbprint for the certificate that we are going to remove.</param>
        /// <param name="serverName">Name of the server whose certificate will be removed.</param>
        private void RemoveServerCertificate(StoreService storeService, string certificateThumbprint, string serverName)
        {
            PnaManagement trustManagement = new PnaManagement(this.FrameworkManagement);
            // The trust entry is revoked first, and the call returns the thumbprint of the
            // certificate it matched. That returned value, not the one passed in, decides which
            // certificate is removed below.
            string thumbprint = trustManagement.RevokeTrustSmartAccessCertificate(storeService, certificateThumbprint, serverName);

            // thumbprint will be null if there was no certificate found with the supplied thumbprint or server name.
            if (null == thumbprint)
            {
                // If nothing matched, only a warning is written. The certificate store is left
                // alone and nothing is saved.
                this.WriteWarning(Obrotro.StoreFront.Stores.Properties.Resources.SmartAccessTrustCertNotFound);
                return;
            }

            ICertificateManagement certManagement = new CertificateManagement();
            // The certificate is removed before the store is saved. If this step throws, the
            // change to the in-memory trust list is never persisted.
            certManagement.RemoveCertificate(thumbprint);
            // This saves the cmdlet's own StoreService, not the storeService argument. The two are
            // the same object on every call path shown.
            this.StoreService.Save();
        }
    }
}
