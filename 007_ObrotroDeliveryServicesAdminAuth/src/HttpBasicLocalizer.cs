/*
 * Looks up localized strings for the authentication extension from this assembly's resources, by
 * key and culture.
 */
using System;
using System.Globalization;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.HttpBasicAuthenticationExtension.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.HttpBasicAuthenticationExtension
{
    public class HttpBasicLocalizer : IAuthenticationLocalizer
    {
        public String GetResource(string key, CultureInfo cultureInfo)
        {
            // The culture is passed straight through, so resource lookup can fall back to a more
            // general culture.
            return Resources.ResourceManager.GetString(key, cultureInfo);
        }
    }
}
