namespace Obrotro.StoreFront.Authentication.Properties
{
    /// <summary>
    /// The part's messages (Resources.resx), read by the cmdlets' warnings and error records.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Obrotro.StoreFront.Authentication.Properties.Resources", typeof(Resources).Assembly));

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AuthenticationServiceCreationError => ResourceManager.GetString("AuthenticationServiceCreationError", resourceCulture);

        internal static string AuthenticationServiceInUse => ResourceManager.GetString("AuthenticationServiceInUse", resourceCulture);

        internal static string AuthenticationServiceRemovalError => ResourceManager.GetString("AuthenticationServiceRemovalError", resourceCulture);

        internal static string AuthenticationServicesNotFound => ResourceManager.GetString("AuthenticationServicesNotFound", resourceCulture);

        internal static string DeploymentDoesNotExist => ResourceManager.GetString("DeploymentDoesNotExist", resourceCulture);

        internal static string SetClaimsFactoryNamesError => ResourceManager.GetString("SetClaimsFactoryNamesError", resourceCulture);
    }
}
