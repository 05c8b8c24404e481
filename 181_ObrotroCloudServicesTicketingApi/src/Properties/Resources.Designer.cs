using System.Resources;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Globalization;

namespace Obrotro.CloudServices.Ticketing.Api.Properties {
    /// <summary>
    ///   (Code Generator) Access String Resources
    /// </summary>
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.3.0.0")]
    [DebuggerNonUserCode()]
    internal sealed partial class Resources {
        private static ResourceManager _resourceManager;
        private static CultureInfo _culture;

        static Resources() {
            _resourceManager = new ResourceManager("Obrotro.CloudServices.Ticketing.Api.Properties.Resources", typeof(Resources).Assembly);
        }

        private Resources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager {
            get {
                return _resourceManager;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture {
            get {
                return _culture;
            }
            set {
                _culture = value;
            }
        }

        public static string InvalidTicketType {
            get {
                return RawResources.InvalidTicketType;
            }
        }
    }
}
