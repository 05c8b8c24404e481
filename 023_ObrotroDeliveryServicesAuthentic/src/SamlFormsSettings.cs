/*
 * Plain holder pairing the SAML protocol settings with the web view settings that the samlForms
 * section builds at run time.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Configuration
{
    using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView;

    public class SamlFormsSettings
    {
        public SamlSettings SamlSettings { get; set; }
        public WebViewSettings WebViewSettings { get; set; }
    }
}
