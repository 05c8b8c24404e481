using System;
using System.Collections.Generic;
using System.Globalization;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms
{
    /// <summary>
    ///  Creates the forms for self service account management
    /// </summary>
    public class SelfServiceAccountManagerFactory : ISelfServiceAccountManagerFactory
    {
        /// <summary>
        /// Gets the factory for the password manager,
        /// </summary>
        private readonly IPasswordManagerFactory PasswordManagerFactory;

        /// <summary>
        /// The factory is kept so that every manager created later shares it; a null factory fails
        /// here rather than inside the first conversation.
        /// </summary>
        public SelfServiceAccountManagerFactory(IPasswordManagerFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            this.PasswordManagerFactory = factory;

            // Credential and label types are taken from UsernamePasswordForm once, and their
            // private setters mean they never change after construction.
            this.RequiredCredentialTypes = UsernamePasswordForm.CredentialTypes;
            this.RequiredLabelTypes = UsernamePasswordForm.LabelTypes;
        }

        #region ISelfServiceAccountManagerFactory Members

        /// <summary>
        /// Creates the self service account manager that drives the account management conversation
        /// </summary>
        public SelfServiceAccountManagerBase CreateSelfServiceAccountManager(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IExplicit explicitBL)
        {
            // A new manager is built on every call and nothing is cached, so conversations never
            // share form state.
            return new SelfServiceAccountManager(templateEngine, cultures, explicitBL, this.PasswordManagerFactory);
        }

        /// <summary>
        /// Gets a collection of the credential types required by the conversation when it is acting on the authentication extension's behalf. 
        /// </summary>
        /// <remarks>
        /// These can be specified by the forms via <see cref="Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.CredentialType"/> in the template.
        /// This is typically "Username" and "Password".
        /// </remarks>
        /// <returns>The collection of credential types required by the account management conversation</returns>
        public IEnumerable<string> RequiredCredentialTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a collection of the label types required by the conversation when it is acting on the authentication extension's behalf.
        /// </summary>
        /// <remarks>
        /// These can be specified by the forms whenever they set the type in the template. For example: &lt;label type="plain"&gt;
        /// </remarks>
        /// <returns>The collection of labels required by the account management conversation</returns>
        public IEnumerable<string> RequiredLabelTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a bool indicating whether this conversation supports AuthenticatorComms.
        /// Since SSPR's account management forms only deal with existing users, AuthenticatorComms will never be used.
        /// </summary>
        public bool RequiresAuthenticatorSupport
        {
            get
            {
                // Fixed at false, so callers never need to set up authenticator support for these
                // forms.
                return false;
            }
        }
        #endregion
    }
}
