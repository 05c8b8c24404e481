using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using System.Globalization;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories
{
    /// <summary>
    /// Used for providing a means to create custom <see cref="SelfServiceAccountManagerBase"/> implementations used within the explicit conversation. Developers can provide
    /// their own UI for performing tasks such as change password, unlock account, etc. using custom <see cref="SelfServiceAccountManagerBase"/> implementations.
    ///     
    /// The implementation is required to provide a form consistent with the value <see name="RequiredLabelTypes"/> The <see name="IForm"/> is also required
    /// to contain text inputs with ids that match with the values provided for <see name="RequiredCredentialTypes"/>
    /// </summary>
    public interface ISelfServiceAccountManagerFactory
    {
        /// <summary>
        /// Creates the <see cref="SelfServiceAccountManagerBase"/> used within the explicit conversation.
        /// </summary>
        /// <param name="cultures">The user's desired languages</param>
        /// <param name="explicitBL">The explicit business logic layer.</param>
        SelfServiceAccountManagerBase CreateSelfServiceAccountManager(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IExplicit explicitBL);

        /// <summary>
        /// This is the list of collected credential types that should be both readable and writable from the form. Any credential visible should
        /// be mapped to the value specified in one of these IDs. 
        /// </summary>
        IEnumerable<string> RequiredCredentialTypes { get; }

        /// <summary>
        /// This is the list of required Labels as define by string enumeration of <see cref="FormsConstants.LabelTypes"/> that
        /// are all desired to be localized.
        /// </summary>
        IEnumerable<string> RequiredLabelTypes { get; }

        /// <summary>
        /// Determines if all required authenticator methods are supported.
        /// </summary>
        bool RequiresAuthenticatorSupport { get; }
    }
}
