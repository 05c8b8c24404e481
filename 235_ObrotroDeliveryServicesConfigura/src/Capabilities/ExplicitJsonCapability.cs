// ReSharper disable once CheckNamespace
namespace Obrotro.DeliveryServices.ConfigurationApi.Provider.Capabilities
{
    using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;

    /// <summary>
    /// Provides <see cref="DeploymentCapability"/> for ExplicitJson
    /// </summary>
    public class ExplicitJsonCapability : DeploymentCapability
    {
        /// <summary>
        /// Set as the capability name in the constructor. The two attribute names below are the
        /// keys under which the constructor stores its values in properties.
        /// </summary>
        public const string ExplicitJsonCapabilityName = "ExplicitJson";
        public const string EnabledAttributeName = "enabled";
        public const string UrlAttributeName = "explicitJsonUrl";

        /// <summary>
        /// Stores the flag as the lowercase text "true" or "false" and turns a null URL into an
        /// empty string, so both stored values are non-null strings.
        /// </summary>
        public ExplicitJsonCapability(bool enabled, string ExplicitJsonUrl)
        {
            this.name = ExplicitJsonCapabilityName;

            this.properties.Add(EnabledAttributeName, enabled ? "true" : "false");
            this.properties.Add(UrlAttributeName, ExplicitJsonUrl ?? "");
        }
    }
}
