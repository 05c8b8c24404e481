// Stand-in for IProtocolTransitionService of the suite's Obrotro.DeliveryServices.ProtocolTransition.Contract
// assembly (not in the repository): the WCF contract of the protocol transition service, with the
// operations its client proxy calls.
namespace Obrotro.DeliveryServices.ProtocolTransition.Contract
{
    using System;
    using System.ServiceModel;

    /// <summary>
    ///     Protocol transition service: logs a user on from a UPN or a certificate and hands back a
    ///     copy of the logon handle duplicated into the caller's process.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/ProtocolTransition")]
    public interface IProtocolTransitionService
    {
        [OperationContract]
        IntPtr DoTransitionFromUPN(string upn, uint callerProcessId);

        [OperationContract]
        IntPtr DoTransitionFromCertificate(byte[] certificate, uint callerProcessId);
    }
}
