/*
 * Defines callback URL check outcomes and import logon types; logon type values are fixed, running
 * from Domain at 0 to SmartCardSMS at 8, with None at -1.
 */
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection
{
    public enum CallbackStatus
    {
        NoUrlProvided,
        Resolves,
        DoesNotResolve,
        InvalidUrl
    }

    public enum UserImportLogonType
    {
        None = -1,
        Domain = 0,
        RSA = 1,
        DomainAndRSA = 2,
        SMS = 3,
        SmartCard = 4,
        SmartCardDomain = 5,
        SmartCardRSA = 6,
        SmartCardDomainAndRSA = 7,
        SmartCardSMS = 8
    }
}
