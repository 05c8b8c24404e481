/*
 * Only GetPersistedUploadTokenType and SendInterrupt are marked as operations, and only the former
 * declares FaultDetail faults.
 */
using System.ServiceModel;

namespace Telemetry
{
    public interface IManualTrigger
    {
        void UpdatePersistedUploadToken(string userToken, TokenTypeEnum tokenType);

        [OperationContract]
        [FaultContract(typeof(FaultDetail))]
        TokenTypeEnum GetPersistedUploadTokenType();

        [OperationContract]
        void SendInterrupt();
    }
}
