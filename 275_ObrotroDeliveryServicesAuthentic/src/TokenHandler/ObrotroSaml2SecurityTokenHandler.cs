using System;
using System.IdentityModel.Tokens;

namespace Obrotro.DeliveryServices.Authentication.Saml20.TokenHandler
{
    /// <summary>
    /// The SAML 2.0 token handler for assertions that arrive through the SAML 2.0 web browser SSO profile.
    /// The framework's handler rejects bearer confirmation data that carries Recipient, InResponseTo or
    /// Address, which that profile's identity providers send; their validity period is still checked.
    /// </summary>
    public class ObrotroSaml2SecurityTokenHandler : Saml2SecurityTokenHandler
    {
        protected override void ValidateConfirmationData(Saml2SubjectConfirmationData confirmationData)
        {
            if (confirmationData == null)
            {
                throw new ArgumentNullException("confirmationData");
            }

            DateTime now = DateTime.UtcNow;
            TimeSpan skew = Configuration?.MaxClockSkew ?? TimeSpan.Zero;

            if (confirmationData.NotBefore.HasValue && now + skew < confirmationData.NotBefore.Value)
            {
                throw new SecurityTokenNotYetValidException("The subject confirmation data is not yet valid.");
            }

            if (confirmationData.NotOnOrAfter.HasValue && now - skew >= confirmationData.NotOnOrAfter.Value)
            {
                throw new SecurityTokenExpiredException("The subject confirmation data has expired.");
            }
        }
    }
}
