using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Private.Properties {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class RadeImplResources {
        #region Private Fields

        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        #endregion

        internal RadeImplResources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    ResourceManager manager = new ResourceManager("Private.Properties.RadeImplResources", typeof(RadeImplResources).Assembly);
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

        public static string RadeBuilder_Config_Log_NoFarms {
            get {
                return ResourceManager.GetString("RadeBuilder.Config.Log.NoFarms", resourceCulture);
            }
        }

        public static string RadeService_Config_Log_InvalidFarmConfig {
            get {
                return ResourceManager.GetString("RadeService.Config.Log.InvalidFarmConfig", resourceCulture);
            }
        }

        public static string RadeService_Config_Log_InvalidValidationRule {
            get {
                return ResourceManager.GetString("RadeService.Config.Log.InvalidValidationRule", resourceCulture);
            }
        }

        public static string RadeService_Config_Log_NoValidationRulesFile {
            get {
                return ResourceManager.GetString("RadeService.Config.Log.NoValidationRulesFile", resourceCulture);
            }
        }

        public static string RadeService_XMLService_Log_AllXMLServicesFailed {
            get {
                return ResourceManager.GetString("RadeService.XMLService.Log.AllXMLServicesFailed", resourceCulture);
            }
        }

        public static string RadeService_XMLService_Log_XmlServiceFailed {
            get {
                return ResourceManager.GetString("RadeService.XMLService.Log.XmlServiceFailed", resourceCulture);
            }
        }

        public static string RadeService_XMLService_Log_XmlServiceTried {
            get {
                return ResourceManager.GetString("RadeService.XMLService.Log.XmlServiceTried", resourceCulture);
            }
        }
    }
}
