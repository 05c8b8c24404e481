// The strongly typed accessor of the part's resources (Resources.resx), in its plainest working form.
namespace Obrotro.DeliveryServices.ResourcesCommon.Installer.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Obrotro.DeliveryServices.ResourcesCommon.Installer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adds the resources API layer to a web application..
        /// </summary>
        internal static string DescriptionResource {
            get {
                return ResourceManager.GetString("DescriptionResource");
            }
        }
    }
}
