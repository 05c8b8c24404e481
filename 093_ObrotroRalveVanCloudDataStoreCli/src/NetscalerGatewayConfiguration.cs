using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed class NetscalerGatewayConfiguration
    {
        public bool Enabled { get; set; }

        public bool CloudHosted { get; set; }

        public string NetscalerGatewayUrl { get; set; }

        public bool SessionReliability { get; set; }

        /// <summary>
        /// Outputs a string representation of the current object.
        /// </summary>
        /// <returns>The string representation of this object.</returns>
        public override string ToString()
        {
            return $"Enabled: {Enabled}, CloudHosted: {CloudHosted}, NetscalerGatewayUrl: {NetscalerGatewayUrl}, SessionReliability: {SessionReliability}";
        }
    }
}
