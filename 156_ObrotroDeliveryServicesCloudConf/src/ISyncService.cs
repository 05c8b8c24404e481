/*
 * Exposes one WCF operation, Sync, which WebInvoke also makes callable over HTTP, with message
 * protection set to None.
 */
using System.Resources;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service
{
    [ServiceContract(SessionMode = SessionMode.Allowed, ProtectionLevel = System.Net.Security.ProtectionLevel.None)]
    public interface ISyncService
    {
        [OperationContract]
        [System.ServiceModel.Web.WebInvoke]
        void Sync();
    }
}
