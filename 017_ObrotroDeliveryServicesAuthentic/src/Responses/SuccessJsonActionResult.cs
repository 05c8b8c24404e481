/*
 * Builds the JSON reply for a successful authentication. It sends a success status, the user
 * principal name (empty when null), the sorted unique group short names, an optional
 * passwordExpiry day count and a canChangePassword flag, then attaches the shared key-exchange
 * header through the base class.
 */
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils;
using CSAuth = Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Responses
{
    public class SuccessJsonActionResult : BaseJsonActionResult
    {
        public SuccessJsonActionResult(CSAuth.AuthenticationResult authResult,
                                        ExplicitSettings explicitSettings,
                                        string upn,
                                        string []groups)
        {
            var d = new Dictionary<string, object>(); // n.b. the type, and initializer.
            d.Add("status", "success" );

            d.Add("userPrincipalName", upn ?? "");

            // DNs such as "CN=Group2,OU=Groups,..." become "Group2". Duplicates are dropped
            // ignoring case, and null groups give an empty array.
            var cnGroups = GroupNameHelper.ConvertDNsToSortedCNList(groups);

            d.Add("groups", cnGroups);

            // Yes it is a nullable INT!
            int? passwordExpiryDays = GetPasswordExpiryDays(authResult, explicitSettings);
            // When there is no count, the passwordExpiry key is left out entirely rather than sent
            // as null.
            if (passwordExpiryDays != null) 
                d.Add("passwordExpiry", passwordExpiryDays.Value );

            bool canChangePassword = GetCanChangePassword(authResult, explicitSettings);
            d.Add("canChangePassword", canChangePassword);

            SetDataAndCommonHeaders(d);
        }

        /// <summary>
        /// A count comes back only when change is allowed, the status is SuccessInExpiryPeriod and
        /// a warning with non-negative DaysUntilExpiry exists. For example, 5 days gives 5, while
        /// -1 or plain Success gives null.
        /// </summary>
        int? GetPasswordExpiryDays(CSAuth.AuthenticationResult authResult, ExplicitSettings explicitSettings)
        {
            if (!GetCanChangePassword(authResult, explicitSettings)) 
                return null;

            int? result = null;
            var passwordExpiryWarning = authResult.PasswordInfo.PasswordExpiryWarning;
            if (authResult.AuthenticationStatus == CSAuth.AuthenticationStatus.SuccessInExpiryPeriod 
                && passwordExpiryWarning != null 
                && passwordExpiryWarning.DaysUntilExpiry >= 0)
            {
                result = passwordExpiryWarning.DaysUntilExpiry;
            }

            return result;
        }

        /// <summary>
        /// True only when the settings say Always and the password policy on the result also
        /// permits a change. Any other AllowUserPasswordChange value gives false.
        /// </summary>
        static bool GetCanChangePassword(CSAuth.AuthenticationResult authResult, ExplicitSettings explicitSettings) 
        {
            var policyPermitsChangingPassword = authResult.PasswordInfo.CanChangePassword;
            return explicitSettings.AllowUserPasswordChange == AllowPasswordChangeValue.Always && policyPermitsChangingPassword;
        }
    }
}
