/*
 * Named list type for WCF service controls, filled once from the given sequence and then sorted or
 * filtered through ServiceControlListExtensions.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    public class ServiceControlList : List<IWcfServiceControl>
    {
        public ServiceControlList(IEnumerable<IWcfServiceControl> controls) : base(controls)
        {
        }
    }
}
