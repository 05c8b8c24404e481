using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Tracing;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils;
using Obrotro.DeliveryServices.Diagnostics;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using CSAuth = Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Responses
{
    /// <summary>
    /// JSON result for failed authentication and password change requests.
    /// </summary>
    public class FailureJsonActionResponse : BaseJsonActionResult
    {
        /// <summary>
        /// Handle the case where an AuthenticationResult was not successful, flagging whether the user
        /// must change the password.
        /// </summary>
        /// <param name="authResult">The result of an authenticationRequest</param>
        public FailureJsonActionResponse(CSAuth.AuthenticationResult authResult)
        {
            var d = new Dictionary<string, object>(); // n.b. the type, and initializer.
            d.Add("status", "failure");
            // authResult must be a failure; passing a success result yields SystemError.
            var vpnErrCode = authResult.ToVpnErrCode();
            d.Add("NSC_VPNERR", vpnErrCode.ToIntString());

            bool mustChangePassword = GetMustChangePassword(authResult);
            
            d.Add("mustChangePassword", mustChangePassword);

            SetDataAndCommonHeaders(d);
        }

        static bool GetMustChangePassword(CSAuth.AuthenticationResult authResult)
        {
            // Only FailedChangeExpiredSecret sets the flag. AccountExpired maps to the PasswordExpired
            // code but still sends false.
            return authResult.AuthenticationStatus == CSAuth.AuthenticationStatus.FailedChangeExpiredSecret;
        }

        /// <summary>
        /// Handle the case where the ChangePasswordResult was not successful.
        /// </summary>
        /// <param name="changeResult"></param>
        public FailureJsonActionResponse(ChangePasswordResult changeResult)
        {
            var vpnErrCode  = changeResult.ChangePasswordStatus.ToVpnErrCode();
            var d = new Dictionary<string, object>(); // n.b. the type, and initializer.
            d.Add("status", "failure");
            d.Add("NSC_VPNERR",  vpnErrCode.ToIntString());
            // A failed change never asks for another change.
            d.Add("mustChangePassword", false);

            SetDataAndCommonHeaders(d);
        }

        public FailureJsonActionResponse(VpnErrCode errorCode ) : this ( localisedLogErrorText : null, errorCode : errorCode )
        {
        }

        public FailureJsonActionResponse(string localisedLogErrorText, VpnErrCode errorCode)
        {
            var d = new Dictionary<string, object>(); // n.b. the type, and initializer.
            d.Add("status", "failure");
            
            // The "logError" key is present only when text is supplied; otherwise it is left out,
            // not sent as null.
            if (localisedLogErrorText != null)
            {
                d.Add("logError", localisedLogErrorText);
            }

            d.Add("NSC_VPNERR", errorCode.ToIntString());
            d.Add( "mustChangePassword", false );

            SetDataAndCommonHeaders(d);
        }
    }
}
