/*
 * Chooses the forms conversation implementation for the cloud authentication method configured
 * through the service locator. The checks run in a fixed order: username-password, then Athena,
 * then SAML. Each branch resolves its own dependencies, with the identity service and the SAML and
 * Athena managers looked up by registration name. An unrecognised method is logged through
 * CloudFormsLogger and then rejected with NotImplementedException.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation
{
    /// <summary>
    /// Factory class creating the cloud forms conversation for the configured authentication method.
    /// </summary>
    public class CloudFormsConversationFactory : IFormsConversationFactory
    {
        /// <summary>
        /// Creates a Forms conversation instance wihthin the given context.
        /// </summary>
        /// <param name="controllerContext">The forms controller on the behalf of which the conversation is executed.</param>
        /// <param name="templateEngine">The template engine, which shall be used for rendering the forms views.</param>
        /// <param name="cultures">The list of cultures.</param>
        /// <returns>The conversation instance.</returns>
        public IFormsConversation Create(ControllerContext controllerContext, FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures)
        {
            // Only the controller context and the template engine are checked for null. Cultures
            // is passed through unchecked to whichever conversation is built.
            if(controllerContext == null)
            {
                throw new System.ArgumentNullException("controllerContext");
            }
            if (templateEngine == null)
            {
                throw new System.ArgumentNullException("templateEngine");
            }

            var cloudSettings = ServiceLocation.GetInstance<CloudAuthenticationSettings>();
            if(cloudSettings.IsUsernamePassword())
            {
                // This branch gets an explicit object from ExplicitFactory, the self-service
                // account manager factory taken from the controller context, the settings
                // themselves and the two-factor provider factory.
                return new CloudUsernamePasswordConversation(
                    templateEngine,
                    ServiceLocation.GetInstance<ExplicitFactory>().CreateInstance(),
                    controllerContext.GetSelfServiceAccountManagerFactory(),
                    cloudSettings,
                    ServiceLocation.GetInstance<ITwoFactorProviderFactory>(),
                    cultures);
            }
            if (cloudSettings.IsAthena())
            {
                // This branch and the SAML branch both use the identity service registered as
                // "identityService". They differ only in the protocol manager they resolve by
                // name.
                return new CloudAthenaConversation(
                    templateEngine,
                    ServiceLocation.GetInstance<IIdentityService>("identityService"),
                    ServiceLocation.GetInstance<AthenaOidcManager>("CloudAthenaOidcManager"),
                    cultures);
            }
            if(cloudSettings.IsSaml())
            {
                return new CloudSamlConversation(
                    templateEngine,
                    ServiceLocation.GetInstance<IIdentityService>("identityService"), 
                    ServiceLocation.GetInstance<SamlManager>("CloudSamlFormsManager"),
                    cultures);
            }
            // The unknown method name is written to the trace and the log before the exception is
            // thrown. Callers therefore see the failure even if they swallow the exception.
            CloudFormsLogger.LogUnknownAuthenticationMethod(cloudSettings.AuthenticationMethod);
            throw new System.NotImplementedException(cloudSettings.AuthenticationMethod);
        }
    }
}
