using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets
{
    /// <summary>
    ///     Adds an instance of an authentication protocol feature. Protocols are web features: the
    ///     instance goes under its class's parent instance (the authentication service) in a web application.
    /// </summary>
    public abstract class AddProtocolFeatureBase : AddWebFeatureBase
    {
    }
}
