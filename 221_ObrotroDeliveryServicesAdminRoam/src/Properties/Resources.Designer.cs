// Strongly typed access to Resources.resx (the part's designer file was not delivered; written for the keys its code reads).
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Properties
{
    using System.Globalization;
    using System.Resources;

    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("Obrotro.DeliveryServices.Admin.RoamingModel.Properties.Resources", typeof(Resources).Assembly)); }
        }

        public static CultureInfo Culture { get; set; }

        public static string AuthenticationBL_UpdateMerchandisingServers_Updating_Merchandising_Servers_list_for_the_Authentication_Service
        {
            get { return ResourceManager.GetString("AuthenticationBL_UpdateMerchandisingServers_Updating_Merchandising_Servers_list_for_the_Authentication_Service", Culture); }
        }

        public static string GatewayUrl_HelpText
        {
            get { return ResourceManager.GetString("GatewayUrl_HelpText", Culture); }
        }

        public static string GatewayUrl_HelpTextWithLogonPoint
        {
            get { return ResourceManager.GetString("GatewayUrl_HelpTextWithLogonPoint", Culture); }
        }

        public static string No
        {
            get { return ResourceManager.GetString("No", Culture); }
        }

        public static string SilentAuthCallbackURL_Static
        {
            get { return ResourceManager.GetString("SilentAuthCallbackURL_Static", Culture); }
        }

        public static string Yes
        {
            get { return ResourceManager.GetString("Yes", Culture); }
        }
    }
}
