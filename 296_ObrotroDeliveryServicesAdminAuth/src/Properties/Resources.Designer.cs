namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AddCertDialogSubjectNameLabelText
        {
            get { return ResourceManager.GetString("AddCertDialogSubjectNameLabelText", resourceCulture); }
        }

        public static string AddCertDialogThumbprintLabelText
        {
            get { return ResourceManager.GetString("AddCertDialogThumbprintLabelText", resourceCulture); }
        }

        public static string AddCertificateTitle
        {
            get { return ResourceManager.GetString("AddCertificateTitle", resourceCulture); }
        }

        public static string AddEditCertViewModelInvalidThumbprintErrorMessage
        {
            get { return ResourceManager.GetString("AddEditCertViewModelInvalidThumbprintErrorMessage", resourceCulture); }
        }

        public static string AddEditCertViewModelMissingSubjectErrorMessage
        {
            get { return ResourceManager.GetString("AddEditCertViewModelMissingSubjectErrorMessage", resourceCulture); }
        }

        public static string AddEditCertViewModelMissingThumbprintErrorMessage
        {
            get { return ResourceManager.GetString("AddEditCertViewModelMissingThumbprintErrorMessage", resourceCulture); }
        }

        public static string DisplayName
        {
            get { return ResourceManager.GetString("DisplayName", resourceCulture); }
        }

        public static string DisplayNameWithAccessModifier
        {
            get { return ResourceManager.GetString("DisplayNameWithAccessModifier", resourceCulture); }
        }

        public static string DuplicateCertificateAddErrorMessage
        {
            get { return ResourceManager.GetString("DuplicateCertificateAddErrorMessage", resourceCulture); }
        }

        public static string DuplicateCertificateImportErrorMessage
        {
            get { return ResourceManager.GetString("DuplicateCertificateImportErrorMessage", resourceCulture); }
        }

        public static string EditCertificateTitle
        {
            get { return ResourceManager.GetString("EditCertificateTitle", resourceCulture); }
        }

        public static string ExportCertificatesDescription
        {
            get { return ResourceManager.GetString("ExportCertificatesDescription", resourceCulture); }
        }

        public static string ExportCertificatesDialogExportEncryptionCertLabelText
        {
            get { return ResourceManager.GetString("ExportCertificatesDialogExportEncryptionCertLabelText", resourceCulture); }
        }

        public static string ExportCertificatesDialogExportEncryptionCertToolTip
        {
            get { return ResourceManager.GetString("ExportCertificatesDialogExportEncryptionCertToolTip", resourceCulture); }
        }

        public static string ExportCertificatesDialogExportSigningCertLabelText
        {
            get { return ResourceManager.GetString("ExportCertificatesDialogExportSigningCertLabelText", resourceCulture); }
        }

        public static string ExportCertificatesDialogExportSigningCertToolTip
        {
            get { return ResourceManager.GetString("ExportCertificatesDialogExportSigningCertToolTip", resourceCulture); }
        }

        public static string ExportCertificatesDialogServiceProviderLabelText
        {
            get { return ResourceManager.GetString("ExportCertificatesDialogServiceProviderLabelText", resourceCulture); }
        }

        public static string ExportCertificatesDialogServiceProviderToolTip
        {
            get { return ResourceManager.GetString("ExportCertificatesDialogServiceProviderToolTip", resourceCulture); }
        }

        public static string ExportCertificatesEncryptionCertDialogBrowseButtonText
        {
            get { return ResourceManager.GetString("ExportCertificatesEncryptionCertDialogBrowseButtonText", resourceCulture); }
        }

        public static string ExportCertificatesSigningCertDialogBrowseButtonText
        {
            get { return ResourceManager.GetString("ExportCertificatesSigningCertDialogBrowseButtonText", resourceCulture); }
        }

        public static string ExportCertificatesTitle
        {
            get { return ResourceManager.GetString("ExportCertificatesTitle", resourceCulture); }
        }

        public static string ExportCertificatesWindowTitle
        {
            get { return ResourceManager.GetString("ExportCertificatesWindowTitle", resourceCulture); }
        }

        public static string ExportCertificateViewModelMissingTrustIdentiferErrorMessage
        {
            get { return ResourceManager.GetString("ExportCertificateViewModelMissingTrustIdentiferErrorMessage", resourceCulture); }
        }

        public static string FilePickerSearchName
        {
            get { return ResourceManager.GetString("FilePickerSearchName", resourceCulture); }
        }

        public static string HTTPRequestMethodsEnumerationPostText
        {
            get { return ResourceManager.GetString("HTTPRequestMethodsEnumerationPostText", resourceCulture); }
        }

        public static string HTTPRequestMethodsEnumerationRedirectText
        {
            get { return ResourceManager.GetString("HTTPRequestMethodsEnumerationRedirectText", resourceCulture); }
        }

        public static string InvalidSslCertificateErrorMessage
        {
            get { return ResourceManager.GetString("InvalidSslCertificateErrorMessage", resourceCulture); }
        }

        public static string SamlFormsExtensionCustomFormsInfoText
        {
            get { return ResourceManager.GetString("SamlFormsExtensionCustomFormsInfoText", resourceCulture); }
        }

        public static string SamlInfoDescription
        {
            get { return ResourceManager.GetString("SamlInfoDescription", resourceCulture); }
        }

        public static string SamlInfoDialogAddCertButtonText
        {
            get { return ResourceManager.GetString("SamlInfoDialogAddCertButtonText", resourceCulture); }
        }

        public static string SamlInfoDialogAddressLabelText
        {
            get { return ResourceManager.GetString("SamlInfoDialogAddressLabelText", resourceCulture); }
        }

        public static string SamlInfoDialogAddressToolTip
        {
            get { return ResourceManager.GetString("SamlInfoDialogAddressToolTip", resourceCulture); }
        }

        public static string SamlInfoDialogEditCertButtonText
        {
            get { return ResourceManager.GetString("SamlInfoDialogEditCertButtonText", resourceCulture); }
        }

        public static string SamlInfoDialogImportButtonText
        {
            get { return ResourceManager.GetString("SamlInfoDialogImportButtonText", resourceCulture); }
        }

        public static string SamlInfoDialogImportCertButtonText
        {
            get { return ResourceManager.GetString("SamlInfoDialogImportCertButtonText", resourceCulture); }
        }

        public static string SamlInfoDialogRemoveCertButtonText
        {
            get { return ResourceManager.GetString("SamlInfoDialogRemoveCertButtonText", resourceCulture); }
        }

        public static string SamlInfoDialogSamlBindingLabelText
        {
            get { return ResourceManager.GetString("SamlInfoDialogSamlBindingLabelText", resourceCulture); }
        }

        public static string SamlInfoDialogSamlBindingToolTip
        {
            get { return ResourceManager.GetString("SamlInfoDialogSamlBindingToolTip", resourceCulture); }
        }

        public static string SamlInfoDialogSigningCertsLabelText
        {
            get { return ResourceManager.GetString("SamlInfoDialogSigningCertsLabelText", resourceCulture); }
        }

        public static string SamlInfoDialogSubjectNameColumnTitleText
        {
            get { return ResourceManager.GetString("SamlInfoDialogSubjectNameColumnTitleText", resourceCulture); }
        }

        public static string SamlInfoDialogThumbprintColumnTitleText
        {
            get { return ResourceManager.GetString("SamlInfoDialogThumbprintColumnTitleText", resourceCulture); }
        }

        public static string SamlInfoSSOServiceURLLabel
        {
            get { return ResourceManager.GetString("SamlInfoSSOServiceURLLabel", resourceCulture); }
        }

        public static string SamlInfoTitle
        {
            get { return ResourceManager.GetString("SamlInfoTitle", resourceCulture); }
        }

        public static string SamlInfoTrustIdentifierURILabel
        {
            get { return ResourceManager.GetString("SamlInfoTrustIdentifierURILabel", resourceCulture); }
        }

        public static string SamlInfoViewModelRequireAddressErrorMessage
        {
            get { return ResourceManager.GetString("SamlInfoViewModelRequireAddressErrorMessage", resourceCulture); }
        }

        public static string SamlInfoViewModelRequireCertsErrorMessage
        {
            get { return ResourceManager.GetString("SamlInfoViewModelRequireCertsErrorMessage", resourceCulture); }
        }

        public static string SamlInfoWindowTitle
        {
            get { return ResourceManager.GetString("SamlInfoWindowTitle", resourceCulture); }
        }

        public static string ShowExportCertsCommandCogText
        {
            get { return ResourceManager.GetString("ShowExportCertsCommandCogText", resourceCulture); }
        }

        public static string ShowSamlInfoCogTitle
        {
            get { return ResourceManager.GetString("ShowSamlInfoCogTitle", resourceCulture); }
        }

        public static string UsageInformation
        {
            get { return ResourceManager.GetString("UsageInformation", resourceCulture); }
        }
    }
}
