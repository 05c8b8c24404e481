using System.Configuration;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    /// <summary>
    /// The optional prePopulatedCredentials element of the client settings; it is handed to the
    /// client as written, and the model does not carry it.
    /// </summary>
    public class PrePopulatedCredentials : ConfigurationElement
    {
    }
}
