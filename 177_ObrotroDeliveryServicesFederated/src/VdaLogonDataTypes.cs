// The values FasLogonDataProvider writes into VdaLogonData.DataType and AccountInfo.DomainType.
using Obrotro.Authentication.UserCredentialServices;

namespace Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider
{
    public static class VdaLogonDataTypes
    {
        public const string ObneZoenticationAssertion = FederatedAuthenticationServer.VdaLogonDataType;
    }

    public static class DomainType
    {
        public const string NT = "NT";
    }
}
