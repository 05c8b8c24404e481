using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using System.Globalization;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories
{
    /// <summary>
    /// Used for providing a means to customize the form rendered and used within the explicit conversation. The implementor is 
    /// allowed to customize the hosting environment as well as the form content itself. The following aspects of the form rendering
    /// are customizable:
    /// 
    ///     1.  The contents and layout of the rendered form including labels, input field types, text, etc.
    ///     2.  The template to be utilized by the rendering engine
    ///     3.  The localization of the form for the culture(s) desired.
    ///     
    /// The implementation is required to provide a form consistent with the value <see name="RequiredLabelTypes"/> The <see name="IForm"/> is also required
    /// to contain text inputs with ids that match with the values provided for <see name="RequiredCredentialTypes"/>
    /// </summary>
    public interface IExplicitFormFactory
    {
        /// <summary>
        /// Creates the form used within the explicit conversation.
        /// </summary>
        /// <param name="cultures">The user's desired languages</param>
        /// <param name="explicitBL">The explicit business logic layer.</param>
        /// <param name="postbackUrl">The post back url for the submit button</param>
        /// <param name="cancelUrl">The cancel url for the cancel button</param>
        IForm CreateForm(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IExplicit explicitBL, string postbackUrl, string cancelUrl);

        /// <summary>
        /// This is the list of credential types that should be both readable and writable from the form. Any credential visible should
        /// be mapped to the value specified in one of these IDs. 
        /// </summary>
        IEnumerable<string> RequiredCredentialTypes { get; }

        /// <summary>
        /// This is the list of required Labels as define by string enumeration of <see cref="FormsConstants.LabelTypes"/> that
        /// are all desired to be localized.
        /// </summary>
        IEnumerable<string> RequiredLabelTypes { get; }

        /// <summary>
        /// Set of authenticator capabilities required to render the form of the 
        /// FormRenderer.
        /// </summary>
        IEnumerable<string> RequiredAuthenticatorCapabilities { get; }
    }
}
