namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect
{
    /// <summary>
    ///     Standardized OpenID constants.  (http://openid.net/specs/openid-connect-core-1_0.html)
    /// </summary>
    public static class OidcConstants
    {
        /// <summary>
        ///     Already encoded OpenID Connect AuthN request template.
        ///     <para>0 - OpenID connect identity provider endpoint.</para>
        ///     <para>Format: Google = https://accounts.google.com/o/oauth2/v2/auth</para>
        ///     <para>1 - OpenID connect Client ID configured in identity provider.</para>
        ///     <para>2 - OpenID connect redirect URI configured in identity provider</para>
        ///     <para>Format: example.com/ctxapi/callback</para>
        ///     <para>3 - Replay token to validate against (in an anti-forgery token manner).</para>
        ///     <para>Format: nonce:a8098c1a-f86e-11da-bd1a-00112444be1e</para>
        /// </summary>
        public const string AuthenticationRedirectTemplate =
            "{0}?client_id={1}&redirect_uri={2}&response_mode=form_post&response_type=code&scope=openid&state={3}";

        /// <summary>
        ///     The query OAuth param that the authorization response gets.
        /// </summary>
        public const string Code = "code";

        /// <summary>
        ///     The state OAuth param that has form data the redirect_uri is being called with. A session id.
        /// </summary>
        public const string State = "state";

        /// <summary>
        ///     The param that gets sent from the IDP to the client with the authorization_code grant type.
        /// </summary>
        public const string GrantType = "grant_type";

        /// <summary>
        ///     The param that gets sent from the IDP to the client with the authorization_code grant type.
        /// </summary>
        public const string GrantTypeAuthorizationCode = "authorization_code";

        /// <summary>
        ///     The param that gets sent from the IDP to the client with the authorization_code grant type.
        /// </summary>
        public const string RedirectUri = "redirect_uri";

        /// <summary>
        ///     The OIDC client ID (static id for Gateway) that gets posted in a form param.
        /// </summary>
        public const string ClientIdFormParameter = "client_id";

        /// <summary>
        ///     The OIDC client secret (static secret for Gateway) that gets posted in a form param.
        /// </summary>
        public const string ClientSecretFormParameter = "client_secret";
    }
}
