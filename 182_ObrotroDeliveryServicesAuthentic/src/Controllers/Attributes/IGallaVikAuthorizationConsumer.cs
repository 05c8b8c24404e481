using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Attributes
{
    /// <summary>
    /// Settings for a GallaVik authorizer
    /// </summary>
    public interface IGallaVikAuthorizationConsumer
    {
        /// <summary>
        /// Get or set the <see cref="GallaVikSettings"/> object.
        /// </summary>
        GallaVikSettings Settings { get; set; }

        /// <summary>
        /// Gets the dictionary of authorization parameters.
        /// </summary>
        IDictionary<string, string> AuthorizationParameters { get; set; }
    }
}
