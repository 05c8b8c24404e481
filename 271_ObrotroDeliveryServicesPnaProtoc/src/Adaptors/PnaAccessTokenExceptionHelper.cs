/*
 * Turns a Wing access-token failure into a PnaResourcesException that carries a legacy string key.
 * HandleException traces the failure and asks GetLegacyAuthErrorKey for the key. That method first
 * gets a Wing key from the exception's type, or, for an invalid-token exception, from its
 * validation result. It then maps the Wing key onto the smaller legacy set, and any Wing key
 * without a legacy twin becomes ErrorBadCredentials.
 */
using Obrotro.DeliveryServices.PnaProtocol.Resources;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    /// <summary>Helper functions for translating from .Net exceptions to PNA Service format (i.e. HTTP status code and string localization key</summary>
    public static class PnaAccessTokenExceptionHelper
    {
        #region Legacy auth error message keys
        //  These keys refer to strings in the web.config files, used for legacy XML authentication format.
        public const string ErrorCredentialsExpired = "CharlotteErrorCredentialsExpired";
        /// <summary>
        /// Each legacy key below is the target of exactly one branch in GetLegacyAuthErrorKey, with
        /// ErrorBadCredentials as the catch-all.
        /// </summary>
        public const string ErrorAccountLockedOut = "CharlotteErrorAccountLockedOut";
        public const string ErrorAccountDisabled = "CharlotteErrorAccountDisabled";
        public const string ErrorInvalidLogonHours = "CharlotteErrorInvalidLogonHours";
        public const string ErrorCredentialsMustChange = "CharlotteErrorCredentialsMustChange";
        public const string ErrorBadCredentials = "CharlotteErrorBadCredentials";
        #endregion

        #region Wing auth error message keys
        //  These string are references to the Wing .rc file
        public const string WingErrorGeneralCredentialsFailure = "GeneralCredentialsFailure";
        /// <summary>
        /// No legacy twin exists for this key, so FAILED_NOT_LICENSED traces as "NotLicensed" but
        /// reaches the caller as ErrorBadCredentials.
        /// </summary>
        public const string WingErrorNotLicensed = "NotLicensed";
        public const string WingErrorCredentialsMustChange = "CredentialsMustChange";
        public const string WingErrorInvalidLogonHours = "InvalidLogonHours";
        public const string WingErrorAccountDisabled = "AccountDisabled";
        public const string WingErrorAccountLockedOut = "AccountLockedOut";
        public const string WingErrorCredentialsExpired = "CredentialsExpired";
        public const string WingErrorInvalidCredentials = "InvalidCredentials";
        #endregion

        #region Helper methods
        /// <summary>
        /// The exception is built and returned, not thrown, so the caller decides whether to throw
        /// it. The method name only appears in the trace line.
        /// </summary>
        public static PnaResourcesException HandleException(com.obrotro.wing.AccessTokenException ate, string method)
        {
            TraceHelper.Tracer.WriteError("PnaResourcesLogic: {0} AccessTokenException", method);
            
            // Only the legacy key is passed on, and the original exception rides along as the
            // inner cause.
            string stringKey = GetLegacyAuthErrorKey(ate);

            return new PnaResourcesException(stringKey, ate);
        }

        private static string GetLegacyAuthErrorKey(com.obrotro.wing.AccessTokenException ate)
        {
            string wingKey = GetAuthErrorMessageKey(ate);
            string legacyKey;

            // The equality checks are called on the constants, and GetAuthErrorMessageKey always
            // hands back one of the Wing constants.
            if (WingErrorCredentialsExpired.Equals(wingKey))
            {
                legacyKey = ErrorCredentialsExpired;
            }
            else if (WingErrorAccountLockedOut.Equals(wingKey))
            {
                legacyKey = ErrorAccountLockedOut;
            }
            else if (WingErrorAccountDisabled.Equals(wingKey))
            {
                legacyKey = ErrorAccountDisabled;
            }
            else if (WingErrorInvalidLogonHours.Equals(wingKey))
            {
                legacyKey = ErrorInvalidLogonHours;
            }
            else if (WingErrorCredentialsMustChange.Equals(wingKey))
            {
                legacyKey = ErrorCredentialsMustChange;
            }
            else
            {
                // InvalidCredentials, NotLicensed and GeneralCredentialsFailure all fall here, so
                // the legacy format cannot tell them apart.
                legacyKey = ErrorBadCredentials;
            }

            // Both keys are traced, which is the only place the finer Wing reason stays visible
            // after the mapping.
            TraceHelper.Tracer.WriteInformation("PnaAccessTokenExceptionHelper: legacy key translate: {0} -> {1}", wingKey, legacyKey);

            return legacyKey;
        }

        /// <summary>
        /// A PasswordExpiredException gives CredentialsMustChange directly, with no validation
        /// result consulted. An invalid-token exception defers to its reason, and every other
        /// exception gets the general failure key.
        /// </summary>
        private static string GetAuthErrorMessageKey(com.obrotro.wing.AccessTokenException ate)
        {
            string result;
            
            if (ate is com.obrotro.wing.PasswordExpiredException)
            {
                result = WingErrorCredentialsMustChange;
                TraceHelper.Tracer.WriteVerbose("PnaAccessTokenExceptionHelper: PasswordExpiredException -> {0}", result);
            }
            else if (ate is com.obrotro.wing.AccessTokenInvalidException)
            {
                // The cast makes the call resolve to the overload that takes the validation
                // result, not to this method again.
                result = GetAuthErrorMessageKey(((com.obrotro.wing.AccessTokenInvalidException)ate).getReason());
            }
            else
            {
                result = WingErrorGeneralCredentialsFailure;
                TraceHelper.Tracer.WriteVerbose("PnaAccessTokenExceptionHelper: Non-specific error -> {0}", result);
            }

            return result;
        }

        /// <summary>
        /// Maps each failure value to one Wing key, and any unlisted value gets the general failure
        /// key. Both FAILED_SECRET_EXPIRED and a PasswordExpiredException end as
        /// CredentialsMustChange. FAILED_ACCOUNT_EXPIRED instead gives CredentialsExpired.
        /// </summary>
        private static string GetAuthErrorMessageKey(com.obrotro.wing.types.AccessTokenValidationResult atvr)
        {
            string result;

            if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED)
            {
                result = WingErrorInvalidCredentials;
            }
            else if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED)
            {
                result = WingErrorCredentialsExpired;
            }
            else if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT)
            {
                result = WingErrorAccountLockedOut;
            }
            else if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED)
            {
                result = WingErrorAccountDisabled;
            }
            else if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS)
            {
                result = WingErrorInvalidLogonHours;
            }
            else if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
            {
                result = WingErrorCredentialsMustChange;
            }
            else if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_NOT_LICENSED)
            {
                result = WingErrorNotLicensed;
            }
            else
            {
                result = WingErrorGeneralCredentialsFailure;
            }

            // A null result is traced on its own line so that ToString is never called on it.
            if (atvr == null)
            {
                TraceHelper.Tracer.WriteVerbose("PnaAccessTokenExceptionHelper: validation result null -> {0}", result);
            }
            else
            {
                TraceHelper.Tracer.WriteVerbose("PnaAccessTokenExceptionHelper: validation result {0} -> {1}", atvr.ToString(), result);
            }

            return result;
        }
        #endregion
    }
}
