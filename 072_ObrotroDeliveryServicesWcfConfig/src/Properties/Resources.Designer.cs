namespace Obrotro.DeliveryServices.Wcf.Configuration.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.Wcf.Configuration.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string BadlyFormedServiceUri {
            get {
                return ResourceManager.GetString("BadlyFormedServiceUri", resourceCulture);
            }
        }
        
        public static string CannotAuthorizeCertificateWithoutThumbprintsFormat {
            get {
                return ResourceManager.GetString("CannotAuthorizeCertificateWithoutThumbprintsFormat", resourceCulture);
            }
        }
        
        public static string CannotAuthorizeWindowsWithoutGroupFormat {
            get {
                return ResourceManager.GetString("CannotAuthorizeWindowsWithoutGroupFormat", resourceCulture);
            }
        }
        
        public static string CertificateNotFoundInManagerFormat {
            get {
                return ResourceManager.GetString("CertificateNotFoundInManagerFormat", resourceCulture);
            }
        }
        
        public static string CertificateNotValidForHttp {
            get {
                return ResourceManager.GetString("CertificateNotValidForHttp", resourceCulture);
            }
        }
        
        public static string CertificateNotValidForNamedPipes {
            get {
                return ResourceManager.GetString("CertificateNotValidForNamedPipes", resourceCulture);
            }
        }
        
        public static string FailedToFindServerAuthenticationCertificateFormat {
            get {
                return ResourceManager.GetString("FailedToFindServerAuthenticationCertificateFormat", resourceCulture);
            }
        }
        
        public static string InvalidUri {
            get {
                return ResourceManager.GetString("InvalidUri", resourceCulture);
            }
        }
        
        public static string MissingCertificateInCertificateManagerFormat {
            get {
                return ResourceManager.GetString("MissingCertificateInCertificateManagerFormat", resourceCulture);
            }
        }
        
        public static string NoCertificateManagerSpecified {
            get {
                return ResourceManager.GetString("NoCertificateManagerSpecified", resourceCulture);
            }
        }
        
        public static string PortNotValidForP2P {
            get {
                return ResourceManager.GetString("PortNotValidForP2P", resourceCulture);
            }
        }
        
        public static string RoleNotFoundFormat {
            get {
                return ResourceManager.GetString("RoleNotFoundFormat", resourceCulture);
            }
        }
        
        public static string SecurityNoneNotAllowedFormat {
            get {
                return ResourceManager.GetString("SecurityNoneNotAllowedFormat", resourceCulture);
            }
        }
        
        public static string WindowsNotValidForP2P {
            get {
                return ResourceManager.GetString("WindowsNotValidForP2P", resourceCulture);
            }
        }
    }
}
