using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store
{
    /// <summary>
    /// Both flags default to false when absent.
    /// </summary>
    public class CcPreferences
    {
        [JsonProperty("favoritesEnabled")]
        public bool FavoritesEnabled { get; set; }

        [JsonProperty("autoLaunchDesktopEnabled")]
        public bool AutoLaunchDesktopEnabled { get; set; }
    }
}
