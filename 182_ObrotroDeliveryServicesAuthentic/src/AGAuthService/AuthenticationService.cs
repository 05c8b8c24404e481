using System.CodeDom.Compiler;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.AGAuthService
{
    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void GetAccessInformationCompletedEventHandler(object sender, GetAccessInformationCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.7.3056.0")]
    public delegate void LogoutCompletedEventHandler(object sender, LogoutCompletedEventArgs e);
}
