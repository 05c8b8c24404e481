/*
 * Lists the possible outcomes of issuing a second-factor challenge. Also defines the contract for
 * a per-user two-factor provider, which issues a challenge given a localiser, verifies the user's
 * supplied second factor and retrieves an issued challenge by message id.
 */
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor
{
    public enum IssueChallengeStatus
    {
        Succeeded,
        NotConfigured,
        InternalError,
        SmsNotSent,
        NoUserPhoneNumber
    }

    public interface ITwoFactorProvider
    {
        UserInfo UserInfo { get; }

        bool VerifyUserSuppliedSecondFactor(string suppliedSecondFactor);

        ChallengeResult IssueChallenge(ILocaliser localiser);

        string GetIssuedChallenge(string messageId);
    }
}
