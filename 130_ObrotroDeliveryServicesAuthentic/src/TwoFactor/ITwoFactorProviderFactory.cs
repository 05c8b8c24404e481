/*
 * Contract for creating a two-factor provider from two-factor settings, the user's details and a
 * phone number.
 */
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor
{
    public interface ITwoFactorProviderFactory
    {
        ITwoFactorProvider Create(TwoFactorSettings twoFactorSettings, UserInfo userInfo, string phone);
    }
}
