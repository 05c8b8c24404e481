/*
 * Holds the feature toggle name and the path segment appended to authentication service paths to
 * build JSON endpoint URLs.
 */
namespace Obrotro.StoreFront.Authentication.Explicit
{
    public static class ExplicitJsonConstants
    {
        public const string FeatureToggleName = "Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson";
        public const string ExplicitJsonRelativePath = "/ExplicitJson";
    }
}
