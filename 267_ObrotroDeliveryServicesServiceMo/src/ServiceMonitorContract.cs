#region Using Directives

using System.Collections.Generic;
using System.Net.Security;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

#endregion
namespace Obrotro.DeliveryServices.ServiceMonitor.Contract
{
    #region Web Service Status

    /// <summary>
    /// A data structure that holds a service's name and status
    /// contract for Web Service monitor
    /// </summary>
    [DataContract]
    public class ServiceStatus
    {
        /// <summary>
        /// IsRequired makes deserialization fail when "name" is absent from the payload; the
        /// lowercase Name sets the key clients see.
        /// </summary>
        [DataMember(IsRequired = true, Name = "name")]
        public string Name;

        [DataMember(IsRequired = true, Name = "status")]
        public string Status;

        /// <summary>
        /// DataContract deserialization does not run this constructor, so it sets no rule that
        /// received instances keep.
        /// </summary>
        public ServiceStatus(string name, string status)
        {
            Name = name;
            Status = status;
        }
    }

    #endregion
    /// <summary>
    /// Interface that exposes the calls offered by the Service Monitor
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.NotAllowed, ProtectionLevel = ProtectionLevel.None)]
    public interface IServiceMonitor
    {
        /// <summary>
        /// WebGet exposes this over HTTP GET, and sessions are not allowed, so each call stands
        /// alone.
        /// </summary>
        [OperationContract]
        [WebGet]
        List<ServiceStatus> GetSFServicesStatus();
    }
}
