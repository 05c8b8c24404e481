namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.Authentication.Saml20.Forms.Properties.Resources" +
                            "", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        public static string AccountAuthenticationFailed
        {
            get
            {
                return ResourceManager.GetString("AccountAuthenticationFailed", resourceCulture);
            }
        }
        public static string AuthenticationFailedWithException
        {
            get
            {
                return ResourceManager.GetString("AuthenticationFailedWithException", resourceCulture);
            }
        }
        public static string AuthenticationSucceedFormat
        {
            get
            {
                return ResourceManager.GetString("AuthenticationSucceedFormat", resourceCulture);
            }
        }
        public static string FailedToExtractAssertion
        {
            get
            {
                return ResourceManager.GetString("FailedToExtractAssertion", resourceCulture);
            }
        }
        public static string FailedToVerifyAssertion
        {
            get
            {
                return ResourceManager.GetString("FailedToVerifyAssertion", resourceCulture);
            }
        }
        public static string FailedToVerifyRelayState
        {
            get
            {
                return ResourceManager.GetString("FailedToVerifyRelayState", resourceCulture);
            }
        }
        public static string SamlTestSamlResponseNotFound
        {
            get
            {
                return ResourceManager.GetString("SamlTestSamlResponseNotFound", resourceCulture);
            }
        }
        public static string SamlTestTemplate
        {
            get
            {
                return ResourceManager.GetString("SamlTestTemplate", resourceCulture);
            }
        }
    }
}
