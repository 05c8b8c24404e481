/*
 * Turns a finished authentication into the request token response for the cloud forms
 * conversation. CreateConversationState builds the per-conversation state. Only under the
 * username-password method does it also store the change-password action and controller names and
 * an explicit-settings object. GetRequestTokenResponse later reads those values to decide whether
 * the response carries a password expiry time and a password-change URL. SAML and Athena results
 * skip that step and go straight to CloudRequestTokenResponseFactory. Both methods look up the
 * cloud authentication settings through the service locator on every call.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    public class CloudFormsConversationEngine : ExplicitConversationEngine
    {
        public CloudFormsConversationEngine(ControllerBase controller): base(controller)
        { }

        /// <summary>
        /// A null result returns null before the state is checked, so a null conversation state
        /// only throws when there is a result to answer.
        /// </summary>
        protected override object GetRequestTokenResponse(HttpContextBase httpContext, ConversationState conversationState, AuthenticationResult result)
        {
            if (result == null)
            {
                return null;
            }
            if(conversationState == null)
            {
                throw new ArgumentNullException("conversationState");
            }

            // The username-password method is tested first, and SAML and Athena share the
            // federation path. Any other configured method throws NotImplementedException with the
            // method name as its message.
            var cloudSettings = ServiceLocation.GetInstance<CloudAuthenticationSettings>();
            if(cloudSettings.IsUsernamePassword())
            {
                return GetUsernamePasswordRequestTokenResponse(httpContext, conversationState, result);
            }
            if(cloudSettings.IsSaml() || cloudSettings.IsAthena())
            {
                return GetFederationRequestTokenResponse(httpContext, conversationState, result);
            }
            throw new NotImplementedException(cloudSettings.AuthenticationMethod);
        }

        private object GetUsernamePasswordRequestTokenResponse(HttpContextBase httpContext, ConversationState conversationState, AuthenticationResult result)
        {
            // A UserInfo that is not an ExtendedUserInfo gives null directory attributes, which
            // the response factory treats the same as an empty set.
            var extendedUserInfo = result.UserInfo as ExtendedUserInfo;
            var directoryAttributesOfUser = extendedUserInfo == null ? null : extendedUserInfo.DirectoryAttributes;

            // This object is always passed on, even when nothing below fills it. The
            // username-password response therefore always gets a credential update entry, while
            // the federation path passes null and gets none.
            var credentialUpdateInfo = new CredentialUpdateInfo();
            var actionName = conversationState.GetChangePasswordActionName();

            // The action name is set only by CreateConversationState under the username-password
            // method. Without it, neither the expiry time nor the update URL is filled in.
            if (!string.IsNullOrEmpty(actionName))
            {
                // The expiry is copied only when the user may change the password and an expiry
                // warning is present.
                if (result.PasswordInfo != null && result.PasswordInfo.CanChangePassword && result.PasswordInfo.PasswordExpiryWarning != null)
                {
                    credentialUpdateInfo.SetExpirationTime(result.PasswordInfo.PasswordExpiryWarning.ExpiryTime);
                }

                var explicitValue = conversationState.GetExplicit();
                // The update URL needs the password to be changeable and the explicit settings to
                // allow changes Always. Any other AllowPasswordChangeValue leaves the URL unset,
                // though the expiry above may still be set.
                if (result.PasswordInfo != null && result.PasswordInfo.CanChangePassword &&
                    explicitValue.Settings.AllowUserPasswordChange == AllowPasswordChangeValue.Always)
                {
                    var controllerName = conversationState.GetChangePasswordControllerName();
                    if (!string.IsNullOrEmpty(controllerName))
                    {
                        // Resolves an absolute URL from the current request. For example,
                        // controller "Account" and action "ChangePassword" give the route name
                        // "Account.ChangePassword".
                        var absoluteUri = new MvcAbsoluteRouteResolver(Controller.ControllerContext.RequestContext).ResolveRoute(
                            new RouteValueDictionary { { "action", actionName }, { "controller", controllerName } },
                            $"{controllerName}.{actionName}");
                        // If resolution returns null, UpdateServiceUrl keeps its default value.
                        if (absoluteUri != null)
                        {
                            credentialUpdateInfo.UpdateServiceUrl = absoluteUri;
                        }
                    }
                }
            }

            return new CloudRequestTokenResponseFactory(conversationState.TokenIssuingService,
                httpContext,
                conversationState.RequestToken,
                result,
                conversationState.ClaimsFactory,
                credentialUpdateInfo, directoryAttributesOfUser).Create();
        }

        /// <summary>
        /// Passes null credential update info, so AddExtensions attaches no credential update list
        /// to federated responses.
        /// </summary>
        private static object GetFederationRequestTokenResponse(HttpContextBase httpContext, ConversationState conversationState, AuthenticationResult result)
        {
            var extendedUserInfo = result.UserInfo as ExtendedUserInfo;
            var directoryAttributesOfUser = extendedUserInfo == null ? null : extendedUserInfo.DirectoryAttributes;
            return new CloudRequestTokenResponseFactory(conversationState.TokenIssuingService, httpContext,
                conversationState.RequestToken, result, conversationState.ClaimsFactory, null, directoryAttributesOfUser).Create();
        }

        protected override ConversationState CreateConversationState(RequestToken requestToken, ITokenService tokenIssuingService, Security.Claims.Interfaces.IClaimsFactory claimsFactory)
        {
            var formsTemplateEngine = GetTemplateEngine();
            var conversationState = new ConversationState
            {
                CurrentConversation = GetNamedConversation(formsTemplateEngine),
                RequestToken = requestToken,
                TemplateEngine = formsTemplateEngine,
                TokenIssuingService = tokenIssuingService,
                ClaimsFactory = claimsFactory
            };

            var cloudSettings = ServiceLocation.GetInstance<CloudAuthenticationSettings>();
            if(cloudSettings.IsUsernamePassword())
            {
                // The action name comes only from route data. The controller name falls back to
                // this engine's own ControllerName when route data has none or an empty value.
                conversationState.SetChangePasswordActionName(GetRouteDataString(ExplicitConversationEngine.ChangePasswordActionRouteDataItemName));
                var changePasswordController = GetRouteDataString(ExplicitConversationEngine.ChangePasswordControllerRouteDataItemName);
                conversationState.SetChangePasswordControllerName(
                    !string.IsNullOrEmpty(changePasswordController) ? changePasswordController : ControllerName);
                conversationState.SetExplicit(CreateExplicit());
            }

            return conversationState;
        }
    }
}
