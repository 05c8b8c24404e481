/*
 * Read-only view of one site binding, where HostSource records whether its host came from the
 * machine name, the binding information or a certificate.
 */
using System.Security.Cryptography.X509Certificates;


namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    public interface IWebSiteBinding
    {
        string Protocol { get; }
        string Host { get; }
        WebSiteBindingHostnameSource HostSource { get; }
        uint Port { get; }
        string BaseUrl { get; }
        string Information { get; }

        X509Certificate2 Certificate { get; }
    }

    public enum WebSiteBindingHostnameSource
    {
        MachineName = 1,
        BindingInformation = 2,
        Certificate = 3
    }
}
