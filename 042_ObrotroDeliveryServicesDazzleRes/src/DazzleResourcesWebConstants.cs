/*
 * Holds string keys that serve both as property keys in a resource's subscription data and as
 * setting names in an ICA file; DazzleUtilities uses the subscription URL and preferred window
 * state, bounds and monitors keys.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web
{
    internal class DazzleResourcesWebConstants
    {
        public static readonly string SUBSCRIPTION_URL = "SubscriptionUrl";

        public static readonly string PREFERRED_WINDOW_STATE = "PreferredWindowState";

        public static readonly string PREFERRED_WINDOWS_BOUNDS = "PreferredWindowsBounds";

        public static readonly string PREFERRED_MONITORS = "PreferredMonitors";

        public static readonly string APP_PROTECTION_SCREEN_CAPTURE = "AppProtectionScreenCapture";

        public static readonly string APP_PROTECTION_KEY_LOGGING = "AppProtectionKeyLogging";
    }
}
