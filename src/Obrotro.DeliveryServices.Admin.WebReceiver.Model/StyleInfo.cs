// The admin web site model's StyleInfo: the site's logos and colours.
namespace Obrotro.DeliveryServices.Admin.WebReceiver.Model
{
    public class StyleInfo
    {
        public string HeaderLogoPath { get; set; }
        public string LogonLogoPath { get; set; }
        public string HeaderBackgroundColor { get; set; }
        public string HeaderForegroundColor { get; set; }
        public string LinkColor { get; set; }
    }
}
