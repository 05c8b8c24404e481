/*
 * Supplies the set of services, each described by a ServiceInfo record.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ServiceMonitor.Interfaces
{
    #region using

    #endregion using

    public interface IServiceInfoProvider
    {
        IEnumerable<ServiceInfo> GetServices();
    }
}
