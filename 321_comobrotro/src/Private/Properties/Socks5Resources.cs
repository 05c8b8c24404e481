using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

// The SOCKS5 client's messages; the strings are in Socks5Resources.resx beside this file.

namespace Private.Properties {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class Socks5Resources {
        #region Private Fields

        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        #endregion

        internal Socks5Resources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    ResourceManager manager = new ResourceManager("Private.Properties.Socks5Resources", typeof(Socks5Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string socks5Exception_failed {
            get {
                return ResourceManager.GetString("socks5Exception.failed", resourceCulture);
            }
        }

        public static string socks5Exception_redirectionPolicy {
            get {
                return ResourceManager.GetString("socks5Exception.redirectionPolicy", resourceCulture);
            }
        }

        public static string socks5Exception_redirection {
            get {
                return ResourceManager.GetString("socks5Exception.redirection", resourceCulture);
            }
        }
    }
}
