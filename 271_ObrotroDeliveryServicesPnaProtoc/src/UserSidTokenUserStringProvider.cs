/*
 * Maps a WING access token to UserData keyed by a SID string. Guest tokens get the shared
 * anonymous-user SID, SID-based tokens with a non-null SID get their own SID, and any other token
 * is logged as an error and yields null. Every returned UserData takes its display name from the
 * token's user identity.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
    using Obrotro.DeliveryServices.WING.Adaptors;

    /// <summary>
    /// Provides a user's SID from its WING token
    /// </summary>
    public class UserSidTokenUserStringProvider : ITokenUserStringProvider
    {
        /// <summary>
        /// Get the user string for the specified token
        /// </summary>
        /// <param name="token">token to get the user string for</param>
        /// <returns>the user string from the specified token or null</returns>
        public UserData GetUserData(WingAccessToken token)
        {
            // This uses null-conditionals, so it is null when the token or its inner Token is
            // null.
            var displayName = token?.Token?.UserIdentity;
            switch (token)
            {
                // This case is tested first, so a guest token always maps to the anonymous SID.
                case WingGuestAccessToken _:
                    {
                        var anonymousUserName = AnonymousClaimsPrincipalUtilities.GetAnonymousUserSid();
                        TraceHelper.Tracer.WriteVerbose(
                            "UserSidTokenUserStringProvider: anonymous token has user sid {0}",
                            anonymousUserName);
                        return new UserData(anonymousUserName, displayName, null);
                    }

                // Because of the when guard, a SID-based token whose UserSID is null goes to the
                // default branch.
                case WingSIDBasedAccessToken sidToken when sidToken.UserSID != null:
                    {
                        var stringSid = sidToken.UserSID;
                        TraceHelper.Tracer.WriteVerbose(
                            "UserSidTokenUserStringProvider: sid token user {0} has sid {1}",
                            token.Token.UserIdentity,
                            stringSid);
                        return new UserData(stringSid, displayName, null);
                    }

                // The caller gets null here, not UserData.
                default:
                    TraceHelper.Tracer.WriteError(
                        "UserSidTokenUserStringProvider: unable to map user {0} to sid",
                        token.Token.ShortUserName);
                    return null;
            }
        }
    }
}
