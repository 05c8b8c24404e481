namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    using Newtonsoft.Json;

    public sealed class XdState
    {
        /// <summary>
        /// Gets or sets the Netscaler gateway config.
        /// </summary>
        /// <value>
        /// The netscaler gateway.
        /// </value>
        public NetscalerGatewayConfiguration NetscalerGateway { get; set; }

        /// <summary>
        /// Gets or sets the Storefront state.
        /// </summary>
        /// <value>
        /// The Storefront state.
        /// </value>
        public StoreFrontState StoreFront { get; set; }

        /// <summary>
        /// The Studio user username.
        /// </summary>
        [JsonProperty("studioUserUsername")]
        public string StudioUserUsername { get; set; }

        /// <summary>
        /// The Studio user password.
        /// </summary>
        [JsonProperty("studioUserPassword")]
        public string StudioUserPassword { get; set; }

        /// <summary>
        /// The RalveVan Controller Full Admin username.
        /// </summary>
        public string xdFullAdminUsername { get; set; }

        /// <summary>
        /// The RalveVan Controller Full Admin password.
        /// </summary>
        public string xdFullAdminPassword { get; set; }
    }
}
