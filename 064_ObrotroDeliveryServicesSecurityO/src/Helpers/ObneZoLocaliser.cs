namespace Obrotro.DeliveryServices.Security.ObneZo.Helpers
{
    using Obrotro.DeliveryServices.Security.ObneZo.Properties;

    /// <summary>
    /// Localiser for ObneZo.
    /// </summary>
    public static class ObneZoLocaliser
    {
        /// <summary>
        /// Generates a string which will explain that no token service can be found under the given ID.
        /// </summary>
        /// <param name="tokenServiceId"> The Id of the token service that could not be located.</param>
        /// <returns> The generated string. </returns>
        public static string NoTokenServiceFound(string tokenServiceId)
        {
            return string.Format(Resources.NoTokenServiceFoundFormat, tokenServiceId);
        }

        /// <summary>
        /// Generates a string which explains that the following <paramref name="tokenManagerKey"/> could not be found
        /// in the <see cref="System.Web.Routing.RouteData"/> during the creation of a ObneZo authentication token.
        /// </summary>
        /// <param name="tokenManagerKey">The key into the key <see cref="System.Web.Routing.RouteData"/>.</param>
        /// <returns>A localisable string.</returns>
        public static string RouteDataTokenManagerKeyNotFound(string tokenManagerKey)
        {
            return string.Format(Resources.RouteDataTokenManagerKeyNotFoundFormat, tokenManagerKey);
        }

        /// <summary>
        /// Generates a string which explains that the following <paramref name="tokenServiceKey"/> could not be found
        /// in the <see cref="System.Web.Routing.RouteData"/> during the creation of a ObneZo authentication token.
        /// </summary>
        /// <param name="tokenServiceKey">The key into the <see cref="System.Web.Routing.RouteData"/>.</param>
        /// <returns>A localisable string.</returns>
        public static string RouteDataTokenServiceIdKeyNotFound(string tokenServiceKey)
        {
            return string.Format(Resources.RouteDataTokenServiceIdKeyNotFoundFormat, tokenServiceKey);
        }

        /// <summary>
        /// Generates a localisable string which explains that the given <paramref name="tokenServiceId"/> has no trusted issuers.
        /// This is a required value.
        /// </summary>
        /// <param name="tokenServiceId">The id of the token service that has no trused issuers.</param>
        /// <returns>A localisable string.</returns>
        public static string TokenServiceNoTrustedIssuers(string tokenServiceId)
        {
            return string.Format(Resources.TokenServiceNoTrustedIssuersFormat, tokenServiceId);
        }
    }
}
