/*
 * View model for the dialog that exports SAML certificates and updates the service provider trust
 * identifier. The caller sets AuthenticationService and then calls Initialise, which resolves the
 * business layer and prefills TrustIdentifer from the "samlForms" settings entry. ValidateInternal
 * accepts only an absolute, well-formed URI. SaveChangesInternal exports each certificate that has
 * a path, then writes the identifier back to the settings and saves the service. The two command
 * properties are created lazily around this instance.
 */
using System;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models
{
    public class ExportCertificateViewModel : DialogViewModelBase
    {
        private string encryptionCertPath;
        private string signingCertPath;
        private string trustIdentifer;
        private ExportSAMLEncryptionCertCommand exportSAMLEncryptionCert;
        private ExportSAMLSigningCertCommand exportSAMLSigningCert;

        /// <summary>
        /// Must be set before Initialise or SaveChangesInternal, because both read its
        /// AuthenticationSettings without a null check.
        /// </summary>
        public AuthenticationService AuthenticationService { get; set; }
        public string EncryptionCertPath
        {
            get
            {
                return encryptionCertPath;
            }
            set
            { 
                encryptionCertPath = value;
                InvokePropertyChanged("EncryptionCertPath");
            }
        }
        public string SigningCertPath
        {                   
            get
            {
                return signingCertPath;
            }
            set
            {
                signingCertPath = value;
                InvokePropertyChanged("SigningCertPath");
            }
        }
        public string TrustIdentifer
        {
            get
            {
                return trustIdentifer;
            }
            set
            {
                trustIdentifer = value;
                InvokePropertyChanged("TrustIdentifer");

            }
        }

        /// <summary>
        /// Only the trust identifier is checked. Null or relative values such as "sp/metadata"
        /// fail. Empty certificate paths are allowed and only mean that export is skipped.
        /// </summary>
        protected override void ValidateInternal()
        {
            IsValid = true;
            if (!Uri.IsWellFormedUriString(TrustIdentifer, UriKind.Absolute))
            {
                IsValid = false;
                InvalidReason = Properties.Resources.ExportCertificateViewModelMissingTrustIdentiferErrorMessage;
            }
        }

        public ExportCertificateViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            Title = Properties.Resources.ExportCertificatesTitle;
            WindowTitle = Properties.Resources.ExportCertificatesWindowTitle;
            Description = Properties.Resources.ExportCertificatesDescription;
        }

        /// <summary>
        /// Created on first access and then reused, so bindings always get the same command
        /// instance, built around this view model.
        /// </summary>
        public ExportSAMLEncryptionCertCommand ExportSAMLEncryptionCert
        {
            get { return exportSAMLEncryptionCert ?? (exportSAMLEncryptionCert = new ExportSAMLEncryptionCertCommand(this)); }
        }

        public ExportSAMLSigningCertCommand ExportSAMLSigningCert
        {
            get { return exportSAMLSigningCert ?? (exportSAMLSigningCert = new ExportSAMLSigningCertCommand(this)); }
        }

        /// <summary>
        /// Stays null until Initialise resolves it. SaveChangesInternal only uses it when a
        /// certificate path is non-empty.
        /// </summary>
        private IAuthenticationBL AuthenticationBL;

        public void Initialise()
        {
            AuthenticationBL = Utils.IoC.Resolve<IAuthenticationBL>();

            IAuthenticationSettingsObject listResult;
            // If there is no "samlForms" entry, listResult stays null and TrustIdentifer is not
            // prefilled, so validation fails until the user enters one.
            AuthenticationService.AuthenticationSettings.TryGetValue("samlForms", out listResult);
            if (listResult != null)
            {
                // The cast throws InvalidCastException if the entry is a different settings type.
                var saObj = (SamlFormsAuthentication)listResult;
                TrustIdentifer = saObj.SamlSettings.ServiceProvider.Uri.AbsoluteUri;
            }
        }
        protected override void SaveChangesInternal()
        {
            // Registers the SAML PowerShell module provider under a named key with
            // container-controlled lifetime, one instance per container. Resolving it right away
            // creates that instance before the export calls run.
            IoC.RegisterType<IPowerShellModuleProvider, Authentication.PowerShell.AuthenticationSAMLObjectPowerShell>("Obrotro.StoreFront.Authentication.Saml", new ContainerControlledLifetimeManager());
            IoC.Resolve<IPowerShellModuleProvider>("Obrotro.StoreFront.Authentication.Saml");
            // The two exports are independent. A null or empty path skips only that certificate.
            if (!string.IsNullOrEmpty(EncryptionCertPath))
            {
                AuthenticationBL.ExportSAMLEncryptionCertificate(AuthenticationService, EncryptionCertPath);
            }

            if (!string.IsNullOrEmpty(SigningCertPath))
            {
                AuthenticationBL.ExportSAMLSigningCertificate(AuthenticationService, SigningCertPath);
            }
            IAuthenticationSettingsObject listResult;
            // Validation guarantees an absolute, well-formed URI, so new Uri below does not reject
            // it. If the entry is missing, nothing is written or saved.
            AuthenticationService.AuthenticationSettings.TryGetValue("samlForms", out listResult);
            if (listResult != null)
            {
                var saObj = (SamlFormsAuthentication)listResult;
                saObj.SamlSettings.ServiceProvider.Uri = new Uri(TrustIdentifer);
                AuthenticationService.AuthenticationSettings["samlForms"] = saObj;
                AuthenticationService.Save();
            }
        }
    }
}
