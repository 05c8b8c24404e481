/*
 * Drives a username/password sign-in that may continue to a second-factor step and then to a
 * change-password step. The base class processes each posted form, and when that reports success
 * the private State decides what comes next. From UsernamePassword it either records the result
 * or, with two-factor enabled, saves the result in the session's conversation state and swaps in a
 * TwoFactorForm. From VerifySecondFactor it reads that saved result back and either records it or
 * swaps in an expired-password form. Swapping a form returns Pending so the caller renders the new
 * form, and a failure to build a form switches to an error form.
 */
using Obrotro.CloudServices.Identity.Api;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Automation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Forms;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.ChangePassword;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using Obrotro.DeliveryServices.Security.Authentication;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    /// <summary>
    /// Represents the initial username/password conversation, which may result in an error or Two-factor authentication form.
    /// </summary>
    public class CloudUsernamePasswordConversation : ExplicitConversation
    {
        /// <summary>
        /// Tracks which form is current; GetInitialForm sets UsernamePassword, and after that only
        /// ProcessFormResponse and HandleFormCreationFailure change it.
        /// </summary>
        private enum State
        {
            UsernamePassword = 0,
            VerifySecondFactor = 1,
            ChangePassword = 2,
            Error = 3
        }

        private State CloudFormsState;

        private readonly CloudAuthenticationSettings CloudAuthenticationSettings;
        private readonly ITwoFactorProviderFactory TwoFactorProviderFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudUsernamePasswordConversation"/> class.
        /// </summary>
        /// <param name="templateEngine">The templateEngine.</param>
        /// <param name="explicitBL">The explicit business logic.</param>
        /// <param name="selfServiceAccountManagerFactory">Factory class for object which manages self-service tasks.</param>
        /// <param name="cloudAuthenticationSettings">Cloud authentication configuration.</param>
        /// <param name="twoFactorProviderFactory">Cloud Two Factor Provider factory. (Required to be non-null if two factor authentication is enabled.)</param>
        /// <param name="cultures">The languages available.</param>
        /// <param name="requiredCredentialTypes">Implied required credential types for conversation. May be null/empty.</param>
        /// <param name="requiredLabelTypes">Implied required label types for conversation. May be null/empty.</param>
        /// <exception cref="System.ArgumentNullException">cloudAuthenticationSettings</exception>
        public CloudUsernamePasswordConversation(FormsTemplateEngine templateEngine, IExplicit explicitBL,
            ISelfServiceAccountManagerFactory selfServiceAccountManagerFactory, CloudAuthenticationSettings cloudAuthenticationSettings,
            ITwoFactorProviderFactory twoFactorProviderFactory,
            IEnumerable<CultureInfo> cultures, IEnumerable<string> requiredCredentialTypes = null, IEnumerable<string> requiredLabelTypes = null) :
                base(templateEngine, explicitBL, selfServiceAccountManagerFactory, cultures,
                requiredCredentialTypes ?? AggregatedCredentialTypes, requiredLabelTypes ?? AggregatedLabelTypes)
        {
            if (cloudAuthenticationSettings == null) throw new ArgumentNullException("cloudAuthenticationSettings");
            CloudAuthenticationSettings = cloudAuthenticationSettings;

            // The two-factor provider factory is required only when two-factor is enabled, because
            // only the second-factor step uses it.
            if (CloudAuthenticationSettings.TwoFactor.Enabled && twoFactorProviderFactory == null)
                throw new ArgumentNullException("twoFactorProviderFactory");

            TwoFactorProviderFactory = twoFactorProviderFactory;
        }

        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // The base call processes the posted data with the current form; the state switch
            // below runs only when that reports Success, and any other result is returned
            // unchanged.
            var result = base.ProcessFormResponse(httpContext, formData);

            if (result == FormResult.Success)
            {
                switch (this.CloudFormsState)
                {
                    case State.ChangePassword:
                        // After a password change, the conversation's result is taken from the
                        // change-password form itself.
                        AuthenticationResult = ((IAuthenticationResultHolder)CurrentForm).AuthenticationResult;
                        break;

                    // The error form's outcome is passed through without setting a result.
                    case State.Error:
                        break;

                    case State.UsernamePassword:

                        AuthenticationResult authResult = ((IAuthenticationResultHolder)CurrentForm).AuthenticationResult;

                        // Attributes are looked up with mobileRequired set to TwoFactorRequired; a
                        // failed lookup yields an empty dictionary rather than an exception.
                        Dictionary<string, string> userAttributes = authResult.UserInfo.GetDirectoryAttributes(TwoFactorRequired);

                        // Only a successful result with user info is rewrapped as ExtendedUserInfo
                        // carrying the attributes; other results keep their original user info.
                        if (authResult.IsSuccess() && authResult.UserInfo != null)
                            authResult.UserInfo = ExtendedUserInfo.Create(authResult.UserInfo, userAttributes);

                        // With two-factor enabled, the second-factor form is shown whatever the
                        // status of authResult; a FailedSecretExpired status saved here is what
                        // later sends the flow to the change-password form.
                        if (TwoFactorRequired)
                        {
                            ConversationState persistentState = httpContext.GetPersistentState();

                            // The result is kept in the session's conversation state because the
                            // VerifySecondFactor step reads it back from there; without a session
                            // nothing is saved and that step finds no result.
                            if (persistentState != null && CurrentForm is IAuthenticationResultHolder)
                                persistentState.SaveAuthenticationResult(authResult);

                            string accessCodeEndpoint;

                            try
                            {
                                // The form gets the automation access-code endpoint template only
                                // in test mode; otherwise it gets null.
                                accessCodeEndpoint = CloudAuthenticationSettings.TwoFactor.TestMode ?
                                    TwoFactorAutomationController.GetAccessCodeEndpointTemplate(httpContext).ToString() : null;

                                // The provider gets the user's mobile attribute when the lookup
                                // returned a "mobile" entry, and null otherwise.
                                CurrentForm = new TwoFactorForm(TemplateEngine, Cultures,
                                    TwoFactorProviderFactory.Create(CloudAuthenticationSettings.TwoFactor, authResult.UserInfo,
                                    (userAttributes != null && userAttributes.ContainsKey("mobile")) ? userAttributes["mobile"] : null),
                                    CloudAuthenticationSettings.TwoFactor, Endpoint, CancelEndpoint, accessCodeEndpoint);

                                // The state advances only after the form is built; if construction
                                // throws, HandleFormCreationFailure sets the error state instead.
                                CloudFormsState = State.VerifySecondFactor;
                            }
                            catch (Exception ex)
                            {
                                HandleFormCreationFailure(ex);
                            }

                            // Pending is returned whether the new form is the second-factor form
                            // or the failure form, so the caller renders it instead of finishing.
                            result = FormResult.Pending; // Since the form state has changed

                        }
                        else
                            AuthenticationResult = authResult;

                        break;

                    case State.VerifySecondFactor:

                        var state = httpContext.GetPersistentState();

                        // A saved status of FailedSecretExpired leads to the change-password form;
                        // otherwise AuthenticationResult becomes the saved username/password
                        // result, which is null when nothing was saved.
                        if (IsChangePasswordRequired(state))
                        {
                            try
                            {
                                CurrentForm = new ChangeExpiredPasswordForm(TemplateEngine, Cultures, Explicit, Endpoint, CancelEndpoint);
                                CloudFormsState = State.ChangePassword;
                            }
                            catch (Exception ex)
                            {
                                HandleFormCreationFailure(ex);
                            }

                            result = FormResult.Pending;  // Since the form state has changed
                        }
                        else
                            AuthenticationResult = state.GetSavedAuthenticationResult();

                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Stays null until one of the success branches above assigns it.
        /// </summary>
        public override AuthenticationResult AuthenticationResult { get; protected set; }

        protected override IForm GetInitialForm()
        {
            // Resets the state so that each new initial form begins at the username/password step.
            CloudFormsState = State.UsernamePassword;
            return new Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.UsernamePasswordForm(TemplateEngine, Cultures, Explicit, SelfServiceAccountManager, Endpoint, CancelEndpoint, !TwoFactorRequired, false);
        }

        /// <summary>
        /// Returns null unless the second-factor form is current; otherwise that form looks the
        /// code up by message id.
        /// </summary>
        public string GetAccessCode(string messageId)
        {
            TwoFactorForm twoFactorForm = CurrentForm as TwoFactorForm;
            return twoFactorForm == null ? null : twoFactorForm.GetAccessCode(messageId);
        }

        /// <summary>
        /// Null two-factor settings count as disabled here.
        /// </summary>
        private bool TwoFactorRequired
        {
            get
            {
                return CloudAuthenticationSettings.TwoFactor != null && CloudAuthenticationSettings.TwoFactor.Enabled;
            }
        }

        /// <summary>
        /// Logs the exception and replaces the current form with the failure form, whose later
        /// success passes through the Error branch.
        /// </summary>
        private void HandleFormCreationFailure(Exception ex)
        {
            FormsProtocolLogger.LogErrorCreatingForm(ex);
            CurrentForm = FailedToCreateForm();
            CloudFormsState = State.Error;
        }

        private static bool IsChangePasswordRequired(ConversationState state)
        {
            AuthenticationResult authResult = state.GetSavedAuthenticationResult();

            if (authResult == null)
                return false;

            // Only the FailedSecretExpired status counts; a missing saved result counts as not
            // required.
            return authResult.AuthenticationStatus == AuthenticationStatus.FailedSecretExpired;
        }

        /// <summary>
        /// Union removes duplicates across the three forms' credential types; these defaults apply
        /// only when the caller passes null, and an empty list is kept as given.
        /// </summary>
        private static readonly string[] AggregatedCredentialTypes =
            Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.UsernamePasswordForm.CredentialTypes
                .Union(TwoFactorForm.CredentialTypes)
                .Union(ChangePasswordBase.CredentialTypes).ToArray();

        /// <summary>
        /// The same aggregation for label types, again used only when the caller passes null.
        /// </summary>
        private static readonly string[] AggregatedLabelTypes =
            Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms.UsernamePasswordForm.LabelTypes
                .Union(TwoFactorForm.LabelTypes)
                .Union(ChangePasswordBase.LabelTypes).ToArray();
    }
}
