/*
 * Request to update the persisted upload token from a user token, naming the source and target
 * token types; the reply carries no data.
 */
namespace Telemetry
{


    public class UpdatePersistedUploadTokenReq
    {
        public string userToken;
        public TokenTypeEnum targetTokenType;
        public TokenTypeEnum sourceTokenType;

        public UpdatePersistedUploadTokenReq() {}

        /// <summary>
        /// Arguments come source then target, the reverse of the field order.
        /// </summary>
        public UpdatePersistedUploadTokenReq(string userToken, TokenTypeEnum sourceType, TokenTypeEnum targetType)
        {
            this.userToken = userToken;
            this.sourceTokenType = sourceType;
            this.targetTokenType = targetType;
        }
    }

    public class UpdatePersistedUploadTokenRsp
    {
        public UpdatePersistedUploadTokenRsp() {}
    }
}
