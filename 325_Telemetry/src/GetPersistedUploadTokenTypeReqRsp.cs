/*
 * Empty request asking which upload token type is persisted, and the reply naming that
 * TokenTypeEnum value.
 */
namespace Telemetry
{

    public class GetPersistedUploadTokenTypeReq
    {
        public GetPersistedUploadTokenTypeReq() { }
    }

    public class GetPersistedUploadTokenTypeRsp
    {
        public TokenTypeEnum tokenType;

        public GetPersistedUploadTokenTypeRsp() {}

        public GetPersistedUploadTokenTypeRsp(TokenTypeEnum tokenType)
        {
            this.tokenType = tokenType;
        }

    }
}
