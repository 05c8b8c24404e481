/*
 * Entry point: enables TLS 1.0, 1.1 and 1.2 for connections made through ServicePointManager, then
 * hands a single HostingWindowsService to ServiceBase.Run.
 */
using System.Net;
using System.ServiceProcess;


namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    static class Program
    {
        static void Main()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            ServiceBase[] ServicesToRun = new ServiceBase[] 
            { 
                new HostingWindowsService() 
            };

            ServiceBase.Run(ServicesToRun);
        }
    }
}
