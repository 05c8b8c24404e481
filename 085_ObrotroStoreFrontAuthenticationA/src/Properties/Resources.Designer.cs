namespace Obrotro.StoreFront.Authentication.AccountSelfService.Properties
{
    /// <summary>
    /// The part's messages (Resources.resx), read by the cmdlets' error records.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Obrotro.StoreFront.Authentication.AccountSelfService.Properties.Resources", typeof(Resources).Assembly));

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ExplictConfigurationNotFound => ResourceManager.GetString("ExplictConfigurationNotFound", resourceCulture);
    }
}
