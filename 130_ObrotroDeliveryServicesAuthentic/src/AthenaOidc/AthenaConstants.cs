/*
 * OAuth 2.0 and OpenID Connect form parameter names and the authorization-code grant value, used
 * when building the form posted to the token endpoint.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc
{
    public static class AthenaConstants
    {
        public const String Code = "code";
        public const String State = "state";
        public const String GrantType = "grant_type";
        public const String GrantTypeAuthorizationCode = "authorization_code";
        public const String RedirectUri = "redirect_uri";
        public const String ClientIdFormParameter = "client_id";
        public const String ClientSecretFormParameter = "client_secret";
    }
}
