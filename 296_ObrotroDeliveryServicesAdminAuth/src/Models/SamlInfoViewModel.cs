/*
 * Dialog view model for the SAML forms identity provider settings of an authentication service.
 * Initialise copies the "samlForms" settings entry into editable state: signing certificates
 * become CertDataModel items, the single sign-on binding becomes SelectedMethod, and the post and
 * redirect addresses become strings. The certificate commands are created lazily and cached, and
 * they edit Certs and SelectedCert directly. ValidateInternal checks the address for the selected
 * binding and requires at least one certificate. SaveChangesInternal writes the state back into
 * the same entry and saves the service. Both Initialise and SaveChangesInternal dereference
 * AuthenticationService, so it has to be set first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models
{
    public class SamlInfoViewModel : DialogViewModelBase
    {
        #region Fields
        private AuthenticationService authenticationService;
        private CertDataModel selectedCert;
        private string postAddress;
        private string redirectAddress;
        private HttpRequestMethods selectedMethod;
        private AddCertCommand addCert;
        private EditCertCommand editCert;
        private RemoveCertCommand removeCert;
        private ImportCertCommand importCert;

        #endregion

        public AuthenticationService AuthenticationService
        {
            get { return authenticationService; }
            set
            {
                authenticationService = value;

                this.InvokePropertyChanged("AuthenticationService");
                
            }
        }

        /// <summary>
        /// The certificate commands add to, replace in and remove from this list. Once Initialise
        /// has run, its changes are forwarded as a "Certs" property change.
        /// </summary>
        public ObservableCollection<CertDataModel> Certs { get; set; }

        public CertDataModel SelectedCert
        {
            get { return selectedCert; }
            set
            {
                selectedCert = value;
                
                this.InvokePropertyChanged("SelectedCert");
            }
        }

        public string PostAddress
        {
            get { return postAddress; }
            set
            {
                postAddress = value;

                this.InvokePropertyChanged("PostAddress");
            }
        }

        public string RedirectAddress
        {
            get { return redirectAddress; }
            set
            {
                redirectAddress = value;

                this.InvokePropertyChanged("RedirectAddress");
            }
        }

        public HttpRequestMethods SelectedMethod
        {
            get { return selectedMethod; }
            set
            {
                selectedMethod = value;

                this.InvokePropertyChanged("SelectedMethod");
            }
        }

        public SamlInfoViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            this.Title = Resources.SamlInfoTitle;
            this.WindowTitle = Resources.SamlInfoWindowTitle;
            this.Description = Resources.SamlInfoDescription;

            Certs = new ObservableCollection<CertDataModel>();
            // Post is the default binding, so it stays selected when no samlForms settings entry
            // exists.
            SelectedMethod = HttpRequestMethods.post;
        }

        public void Initialise()
        {
            IAuthenticationSettingsObject settingsObject;
            // A missing "samlForms" entry leaves settingsObject null, and the view model keeps its
            // defaults with an empty certificate list.
            AuthenticationService.AuthenticationSettings.TryGetValue("samlForms", out settingsObject);
            if (settingsObject != null)
            {
                var samlAuth = (SamlFormsAuthentication)settingsObject;

                foreach (var cert in samlAuth.SamlSettings.IdentityProvider.SigningCertificates)
                {
                    // Each signing certificate key is the thumbprint and its value is the subject
                    // name, matching how SaveChangesInternal writes them back.
                    Certs.Add(new CertDataModel(cert.Key, cert.Value));
                }

                // The binding is matched case-insensitively: "post" in any casing selects post,
                // and every other value selects redirect.
                if (samlAuth.SamlSettings.IdentityProvider.SingleSignOnService.Binding.ToLowerInvariant().Equals("post"))
                {
                    SelectedMethod = HttpRequestMethods.post;
                }
                else
                {
                    SelectedMethod = HttpRequestMethods.redirect;
                }

                // Null addresses leave the properties unset; present ones are stored in absolute
                // URI form for editing.
                var postAddress = samlAuth.SamlSettings.IdentityProvider.SingleSignOnService.PostAddress;
                if (postAddress != null)
                {
                    PostAddress = postAddress.AbsoluteUri;
                }
                var redirectAddress = samlAuth.SamlSettings.IdentityProvider.SingleSignOnService.RedirectAddress;
                if (redirectAddress != null)
                {
                    RedirectAddress = redirectAddress.AbsoluteUri;
                }
            }
            
            // Subscribed after loading, so the initial adds raise no "Certs" notifications, while
            // later changes made by the commands do.
            Certs.CollectionChanged += CollectionChanged;
        }

        private void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            InvokePropertyChanged("Certs");
        }

        public AddCertCommand AddCert
        {
            // Each command is created on first access and cached, so bindings always get the same
            // instance.
            get { return addCert ?? (addCert = new AddCertCommand(this)); }
        }

        public EditCertCommand EditCert
        {
            get { return editCert ?? (editCert = new EditCertCommand(this)); }
        }

        public RemoveCertCommand RemoveCert
        {
            get { return removeCert ?? (removeCert = new RemoveCertCommand(this)); }
        }

        public ImportCertCommand ImportCert
        {
            get { return importCert ?? (importCert = new ImportCertCommand(this)); }
        }

        /// <summary>
        /// Only the address of the selected binding is checked, and it must be a well-formed
        /// absolute URI; a null or empty address fails. An empty certificate list overrides that
        /// result with its own message. For example, post with a valid PostAddress but no
        /// certificates is invalid and shows the certificates message.
        /// </summary>
        protected override void ValidateInternal()
        {
            IsValid = true;

            if (SelectedMethod == HttpRequestMethods.post)
            {
                IsValid = Uri.IsWellFormedUriString(PostAddress, UriKind.Absolute);
                InvalidReason = Resources.SamlInfoViewModelRequireAddressErrorMessage;
            }
            else
            {
                IsValid = Uri.IsWellFormedUriString(RedirectAddress, UriKind.Absolute);
                InvalidReason = Resources.SamlInfoViewModelRequireAddressErrorMessage;
            }

            if (!Certs.Any())
            {
                IsValid = false;
                InvalidReason = Resources.SamlInfoViewModelRequireCertsErrorMessage;
            }
        }

        protected override void SaveChangesInternal()
        {
            IAuthenticationSettingsObject settingsObject;
            AuthenticationService.AuthenticationSettings.TryGetValue("samlForms", out settingsObject);
            if (settingsObject != null)
            {
                var samlAuth = (SamlFormsAuthentication)settingsObject;

                // The stored certificate set is cleared and rebuilt from Certs, so entries removed
                // in the dialog are dropped.
                samlAuth.SamlSettings.IdentityProvider.SigningCertificates.Clear();
                foreach (var certModel in Certs)
                {
                    samlAuth.SamlSettings.IdentityProvider.SigningCertificates.Add(certModel.Thumbprint, certModel.SubjectName);
                }

                // The enum name is stored, so the binding is saved as "post" or "redirect", which
                // Initialise reads back.
                samlAuth.SamlSettings.IdentityProvider.SingleSignOnService.Binding = SelectedMethod.ToString();
                // An empty or null address is saved as null. Any other string is parsed with new
                // Uri, which throws for a malformed value.
                samlAuth.SamlSettings.IdentityProvider.SingleSignOnService.PostAddress = !string.IsNullOrEmpty(PostAddress) ? new Uri(PostAddress) : null;
                samlAuth.SamlSettings.IdentityProvider.SingleSignOnService.RedirectAddress = !string.IsNullOrEmpty(RedirectAddress) ? new Uri(RedirectAddress) : null;

                // The modified settings object is written back under the same key before the
                // service's Save is called.
                AuthenticationService.AuthenticationSettings["samlForms"] = samlAuth;

                AuthenticationService.Save();
            }
        }
    }
}
