using System.Reflection;
using System.Resources;
#pragma warning disable 1591

namespace Obrotro.CloudServices.Identity.Api.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.3.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed partial class Resources
    {
        private static ResourceManager _resourceManager;
        private static System.Globalization.CultureInfo _culture;

        static Resources()
        {
            _resourceManager = new ResourceManager("Obrotro.CloudServices.Identity.Api.Properties.Resources", typeof(Resources).Assembly);
        }

        private Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                _culture = value;
            }
        }

        public static string ParameterMustContainValue(string parameterName)
        {
            return string.Format(Culture, RawResources.ParameterMustContainValue, parameterName);
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.3.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class RawResources
        {
            private RawResources()
            {
            }

            public static string ParameterMustContainValue
            {
                get
                {
                    return ResourceManager.GetString("ParameterMustContainValue", Culture);
                }
            }
        }
    }
}
