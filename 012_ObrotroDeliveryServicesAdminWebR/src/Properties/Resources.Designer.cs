namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Properties.Resources", typeof(Resources).Assembly);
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

        public static string SecurityKeys_Missing
        {
            get
            {
                return ResourceManager.GetString("SecurityKeys_Missing", resourceCulture);
            }
        }

        public static string WebReceiversBL_Adding_AppShortcuts_TrustedUrls
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Adding_AppShortcuts_TrustedUrls", resourceCulture);
            }
        }

        public static string WebReceiversBL_Appending_AppShortcuts
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Appending_AppShortcuts", resourceCulture);
            }
        }

        public static string WebReceiversBL_ClearBundles
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_ClearBundles", resourceCulture);
            }
        }

        public static string WebReceiversBL_ClearCustomStyle
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_ClearCustomStyle", resourceCulture);
            }
        }

        public static string WebReceiversBL_Creating_Desktop_Appliance
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Creating_Desktop_Appliance", resourceCulture);
            }
        }

        public static string WebReceiversBL_Creating_Web_site
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Creating_Web_site", resourceCulture);
            }
        }

        public static string WebReceiversBL_Get_AppShortcuts
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Get_AppShortcuts", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetAppShortcutsViewUrl
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetAppShortcutsViewUrl", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetAuthenticationMethods
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetAuthenticationMethods", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetAuthenticationMethodsConfiguredIndependently
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetAuthenticationMethodsConfiguredIndependently", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetBundles
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetBundles", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetBundleTiles
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetBundleTiles", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetCustomStyle
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetCustomStyle", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetDefaultCustomStyle
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetDefaultCustomStyle", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetStoreUsingSiteForNative
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetStoreUsingSiteForNative", resourceCulture);
            }
        }

        public static string WebReceiversBL_GetValidAuthenticationMethods
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_GetValidAuthenticationMethods", resourceCulture);
            }
        }

        public static string WebReceiversBL_Remove_AppShortcuts
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Remove_AppShortcuts", resourceCulture);
            }
        }

        public static string WebReceiversBL_RemoveAll_AppShortcuts
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_RemoveAll_AppShortcuts", resourceCulture);
            }
        }

        public static string WebReceiversBL_Removing_Receiver_for_web_ForStore
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Removing_Receiver_for_web_ForStore", resourceCulture);
            }
        }

        public static string WebReceiversBL_Removing_Web_site
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Removing_Web_site", resourceCulture);
            }
        }

        public static string WebReceiversBL_SetAuthenticationMethods
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_SetAuthenticationMethods", resourceCulture);
            }
        }

        public static string WebReceiversBL_SetBundles
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_SetBundles", resourceCulture);
            }
        }

        public static string WebReceiversBL_SetCustomStyle
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_SetCustomStyle", resourceCulture);
            }
        }

        public static string WebReceiversBL_SetSessionStateTimeout
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_SetSessionStateTimeout", resourceCulture);
            }
        }

        public static string WebReceiversBL_SetWebsiteType
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_SetWebsiteType", resourceCulture);
            }
        }

        public static string WebReceiversBL_SitesSummary_AuthMethodsListFormat
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_SitesSummary_AuthMethodsListFormat", resourceCulture);
            }
        }

        public static string WebReceiversBL_SitesSummary_EmptyAuthMethodsList
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_SitesSummary_EmptyAuthMethodsList", resourceCulture);
            }
        }

        public static string WebReceiversBL_UpdateServiceTokenCertificate_Update_Certificate_for_site
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_UpdateServiceTokenCertificate_Update_Certificate_for_site", resourceCulture);
            }
        }

        public static string WebReceiversBL_Updating_AppShortcuts_GatewayUrls
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Updating_AppShortcuts_GatewayUrls", resourceCulture);
            }
        }

        public static string WebReceiversBL_Updating_Store_url
        {
            get
            {
                return ResourceManager.GetString("WebReceiversBL_Updating_Store_url", resourceCulture);
            }
        }
    }
}
