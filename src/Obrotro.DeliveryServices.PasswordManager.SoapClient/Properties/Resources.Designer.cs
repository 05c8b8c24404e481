// Strongly typed access to the SOAP client's resource strings.
using System.Globalization;
using System.Resources;

namespace Obrotro.DeliveryServices.PasswordManager.SoapClient.Properties
{
    public static class Resources
    {
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("Obrotro.DeliveryServices.PasswordManager.SoapClient.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string CPMServiceUnknownError
        {
            get { return ResourceManager.GetString("CPMServiceUnknownError", Culture); }
        }
    }
}
