// Strongly typed access to Resources.resx (written for the dialog's and the validator's texts).
namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ConfigureXMLServiceAuthenticationDialog_WindowTitle => ResourceManager.GetString("ConfigureXMLServiceAuthenticationDialog_WindowTitle", Culture);

        internal static string ConfigureXMLServiceAuthenticationDialog_DescriptionText => ResourceManager.GetString("ConfigureXMLServiceAuthenticationDialog_DescriptionText", Culture);

        internal static string ManageXmlServiceProviderDialog_InvalidText => ResourceManager.GetString("ManageXmlServiceProviderDialog_InvalidText", Culture);

        internal static string Password_Validation_DisplayName => ResourceManager.GetString("Password_Validation_DisplayName", Culture);

        internal static string Password_Validation_Description => ResourceManager.GetString("Password_Validation_Description", Culture);

        internal static string XmlService_Password_Validation_MissingFarms => ResourceManager.GetString("XmlService_Password_Validation_MissingFarms", Culture);
    }
}
