// The strongly typed accessor of the part's resources (Resources.resx), in its plainest working form.
namespace Obrotro.StoreFront.ConfigurationManager.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.StoreFront.ConfigurationManager.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to The command {0} failed. Parameters:{1}
        /// </summary>
        public static string CmdletException {
            get {
                return ResourceManager.GetString("CmdletException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The command {0} is turned off.
        /// </summary>
        public static string CmdletToggledOff {
            get {
                return ResourceManager.GetString("CmdletToggledOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No IIS web site with the id {0} was found.
        /// </summary>
        public static string IISWebsiteNotFound {
            get {
                return ResourceManager.GetString("IISWebsiteNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Administrative access to IIS is needed: {0}
        /// </summary>
        public static string NoAdminAccess {
            get {
                return ResourceManager.GetString("NoAdminAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No IIS web sites were found.
        /// </summary>
        public static string NoIISSites {
            get {
                return ResourceManager.GetString("NoIISSites", resourceCulture);
            }
        }
    }
}
