/*
 * Provides a base for forms that identify an account. Subclasses render and process input through
 * the base form machinery, and they set UserInfo once an eligible user is matched, so a caller can
 * read who was identified.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms
{
    /// <summary>
    /// Generalized form that performs account identification and sets the user property to which ever eligible user was matched.
    /// </summary>
    public abstract class IdentifyUserForm : FormBase
    {
        /// <summary>
        /// Null means no user has been matched yet. Only this class and its subclasses can assign
        /// it.
        /// </summary>
        public UserInfo UserInfo { get; protected set; }

        public IdentifyUserForm(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, string postbackUrl, string cancelUrl, string formName, IEnumerable<string> credentialTypes)
            : base(templateEngine, cultures, postbackUrl, cancelUrl, formName, credentialTypes)
        {
            this.UserInfo = null;
        }
    }
}
