/*
 * Resolves localized text for this extension from its resource file for the requested culture;
 * ResourceManager returns null when the key is not found.
 */
using System.Globalization;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension
{
    public class GallaVikLocalizer : IAuthenticationLocalizer
    {
        public string GetResource(string key, CultureInfo cultureInfo)
        {
            return Resources.ResourceManager.GetString(key, cultureInfo);
        }
    }
}
