namespace Obrotro.StoreFront.Roaming.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.StoreFront.Roaming.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AccountNotFoundError {
            get {
                return ResourceManager.GetString("AccountNotFoundError", resourceCulture);
            }
        }
        
        internal static string AddGatewayError {
            get {
                return ResourceManager.GetString("AddGatewayError", resourceCulture);
            }
        }
        
        internal static string ChangesMustBePropagated {
            get {
                return ResourceManager.GetString("ChangesMustBePropagated", resourceCulture);
            }
        }
        
        internal static string ChangesWillBePropagated {
            get {
                return ResourceManager.GetString("ChangesWillBePropagated", resourceCulture);
            }
        }
        
        internal static string ChangesWillNotBePropagated {
            get {
                return ResourceManager.GetString("ChangesWillNotBePropagated", resourceCulture);
            }
        }
        
        internal static string CheckInnerException {
            get {
                return ResourceManager.GetString("CheckInnerException", resourceCulture);
            }
        }
        
        internal static string ConfigurationImportError {
            get {
                return ResourceManager.GetString("ConfigurationImportError", resourceCulture);
            }
        }
        
        internal static string DeploymentDoesNotExist {
            get {
                return ResourceManager.GetString("DeploymentDoesNotExist", resourceCulture);
            }
        }
        
        internal static string GatewayIdNotFoundInFile {
            get {
                return ResourceManager.GetString("GatewayIdNotFoundInFile", resourceCulture);
            }
        }
        
        internal static string GatewayIndexOutOfBounds {
            get {
                return ResourceManager.GetString("GatewayIndexOutOfBounds", resourceCulture);
            }
        }
        
        internal static string GatewayNoStaInFile {
            get {
                return ResourceManager.GetString("GatewayNoStaInFile", resourceCulture);
            }
        }
        
        internal static string GatewayNotFoundError {
            get {
                return ResourceManager.GetString("GatewayNotFoundError", resourceCulture);
            }
        }
        
        internal static string HDXGatewayNoRemoteAccess {
            get {
                return ResourceManager.GetString("HDXGatewayNoRemoteAccess", resourceCulture);
            }
        }

        internal static string ImportConfigurationAuthTypeNotSpecified {
            get {
                return ResourceManager.GetString("ImportConfigurationAuthTypeNotSpecified", resourceCulture);
            }
        }
        
        internal static string ImportConfigurationCallbackNotVerified {
            get {
                return ResourceManager.GetString("ImportConfigurationCallbackNotVerified", resourceCulture);
            }
        }
        
        internal static string ImportGatewayAddDefinition {
            get {
                return ResourceManager.GetString("ImportGatewayAddDefinition", resourceCulture);
            }
        }
        
        internal static string ImportGatewayCannotUseSmartCardWhenNonDomainJoined {
            get {
                return ResourceManager.GetString("ImportGatewayCannotUseSmartCardWhenNonDomainJoined", resourceCulture);
            }
        }
        
        internal static string ImportGatewayMultipleDefinitions {
            get {
                return ResourceManager.GetString("ImportGatewayMultipleDefinitions", resourceCulture);
            }
        }
        
        internal static string ImportGatewayOverwriteDefinition {
            get {
                return ResourceManager.GetString("ImportGatewayOverwriteDefinition", resourceCulture);
            }
        }
        
        internal static string ImportGatewayValid {
            get {
                return ResourceManager.GetString("ImportGatewayValid", resourceCulture);
            }
        }
        
        internal static string InvalidGatewayCertificate {
            get {
                return ResourceManager.GetString("InvalidGatewayCertificate", resourceCulture);
            }
        }
        
        internal static string InvalidNetScalerFileFormat {
            get {
                return ResourceManager.GetString("InvalidNetScalerFileFormat", resourceCulture);
            }
        }
        
        internal static string NetscalerConfigCertificateNotFound {
            get {
                return ResourceManager.GetString("NetscalerConfigCertificateNotFound", resourceCulture);
            }
        }

        internal static string NetscalerConfigEntriesNotFound {
            get {
                return ResourceManager.GetString("NetscalerConfigEntriesNotFound", resourceCulture);
            }
        }
        
        internal static string NetScalerConfigImportFailure {
            get {
                return ResourceManager.GetString("NetScalerConfigImportFailure", resourceCulture);
            }
        }
        
        internal static string NetscalerConfigNotFound {
            get {
                return ResourceManager.GetString("NetscalerConfigNotFound", resourceCulture);
            }
        }
        
        internal static string NetScalerImportConfirm {
            get {
                return ResourceManager.GetString("NetScalerImportConfirm", resourceCulture);
            }
        }
        
        internal static string NoCertificate {
            get {
                return ResourceManager.GetString("NoCertificate", resourceCulture);
            }
        }
        
        internal static string NoGatewaysFoundInFile {
            get {
                return ResourceManager.GetString("NoGatewaysFoundInFile", resourceCulture);
            }
        }
        
        internal static string NotAuthenticationGatewayError {
            get {
                return ResourceManager.GetString("NotAuthenticationGatewayError", resourceCulture);
            }
        }
        
        internal static string ProgressValidateSTAs {
            get {
                return ResourceManager.GetString("ProgressValidateSTAs", resourceCulture);
            }
        }
        
        internal static string ProgressValidateSTAsDescription {
            get {
                return ResourceManager.GetString("ProgressValidateSTAsDescription", resourceCulture);
            }
        }
        
        internal static string RegisterNullGatewayExists {
            get {
                return ResourceManager.GetString("RegisterNullGatewayExists", resourceCulture);
            }
        }
        
        internal static string RegisterOptimalGatewayExists {
            get {
                return ResourceManager.GetString("RegisterOptimalGatewayExists", resourceCulture);
            }
        }
        
        internal static string RemoveGatewayError {
            get {
                return ResourceManager.GetString("RemoveGatewayError", resourceCulture);
            }
        }
        
        internal static string RoamingServiceNotFoundError {
            get {
                return ResourceManager.GetString("RoamingServiceNotFoundError", resourceCulture);
            }
        }
        
        internal static string StaConfigurationLookupError {
            get {
                return ResourceManager.GetString("StaConfigurationLookupError", resourceCulture);
            }
        }
        
        internal static string StaConfigurationUpdateError {
            get {
                return ResourceManager.GetString("StaConfigurationUpdateError", resourceCulture);
            }
        }
        
        internal static string StaLoadBalanceInvalidSetting {
            get {
                return ResourceManager.GetString("StaLoadBalanceInvalidSetting", resourceCulture);
            }
        }
        
        internal static string StaResolutionFailure {
            get {
                return ResourceManager.GetString("StaResolutionFailure", resourceCulture);
            }
        }
        
        internal static string TooManyCertificates {
            get {
                return ResourceManager.GetString("TooManyCertificates", resourceCulture);
            }
        }
        
        internal static string UpdateGatewayError {
            get {
                return ResourceManager.GetString("UpdateGatewayError", resourceCulture);
            }
        }
        
        internal static string UpdateSecureTicketAuthorityStaNotFound {
            get {
                return ResourceManager.GetString("UpdateSecureTicketAuthorityStaNotFound", resourceCulture);
            }
        }
    }
}
