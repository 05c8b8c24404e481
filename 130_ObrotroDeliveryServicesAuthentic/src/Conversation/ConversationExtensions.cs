/*
 * Helpers for the cloud forms conversations: they find the conversation state kept in the ASP.NET
 * session, store and read back an authentication result in its extensions under a fixed key, and
 * fetch a user's directory attributes from the identity service obtained through the service
 * locator.
 */
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.ServiceLocator;

using System;
using System.Collections.Generic;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    public static class ConversationExtensions
    {
        public const string AuthenticationResultKey = "cloudForms:AuthenticationResult";
        public const string ActiveDirectoryAttributesKey = "cloudForms:ADAttributes";
        public const string PhoneDirectoryName = "homePhone";
        public const string DisplayNameDirectoryName = "displayName";

        public static ConversationState GetPersistentState(this HttpContextBase httpContext)
        {
            // Null when there is no context, no session (for example on a controller with session
            // state disabled), or the session entry is not a ConversationState.
            return httpContext == null || httpContext.Session == null ?
                null : httpContext.Session[ConversationEngine.ConversationSessionKey] as ConversationState;
        }

        public static void SaveAuthenticationResult(this ConversationState state, AuthenticationResult result)
        {
            // A null state is ignored, so the result is simply not kept.
            if (state == null)
                return;

            state.Extensions.Add(AuthenticationResultKey, result);
        }

        public static AuthenticationResult GetSavedAuthenticationResult(this ConversationState state)
        {
            // Null when nothing was saved or the stored value is not an AuthenticationResult.
            return state == null || !state.Extensions.ContainsKey(AuthenticationResultKey) ?
                null : state.Extensions[AuthenticationResultKey] as AuthenticationResult;
        }

        public static Dictionary<string, string> GetDirectoryAttributes(this UserInfo userInfo, bool mobileRequired)
        {
            try
            {
                var identityService = ServiceLocation.GetInstance<IIdentityService>();
                return identityService.GetUserAttributes(userInfo.UserSecurityIdentifier, mobileRequired);
            }
            catch (Exception ex)
            {
                CloudFormsTracer.Tracer.WriteError("Unable to extract Active Directory attributes for user: {0}\\r\\n The error was: {1}", userInfo.UserIdentity, ex);
                // Any exception is traced and yields an empty dictionary, so callers go on without
                // attributes.
                return new Dictionary<string, string>();
            }
        }
    }
}
