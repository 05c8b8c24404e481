namespace Obrotro.DeliveryServices.Authentication.XmlServiceAuthenticator.WING
{
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing;

    using Obrotro.DeliveryServices.WING.Adaptors;

    using com.obrotro.wing.core;

    /// <summary>
    /// Validates a token against a WING sid-based access token validator.
    /// </summary>
    public class AuthenticationFunctor
    {
        private readonly ISource Source;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationFunctor"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public AuthenticationFunctor(ISource source)
        {
            Source = source;
        }

        /// <summary>
        /// Invokes the specified token access.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>
        /// The access token validity for the source.
        /// </returns>
        public AccessTokenValidity Invoke(AccessToken token)
        {
            // Only SID-based tokens can be checked. Anything else is traced and raised as
            // AccessTokenException with "GeneralCredentialsFailure".
            var wingToken = token as SIDBasedToken;
            if (wingToken == null)
            {
                TraceHelper.Tracer.WriteError("AuthenticationFunctor: token not sid based");
                throw new com.obrotro.wing.AccessTokenException("GeneralCredentialsFailure", token, null);
            }

            // The result carries the account information that the expiry days and warning flag are
            // later read from.
            return Source.checkAccessTokenWithAccountInfo(wingToken);
        }
    }
}
