using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations
{
    /// <summary>
    /// A MessageBox subclass which indicates to the conversation that the failure was as a result of a 'failable' form,
    /// and the conversation should restart rather than failing entirely
    /// </summary>
    public class SelfServiceAccountManagementFailureForm : MessageBox
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="templateEngine">The template engine to be used with this form</param>
        /// <param name="cultures">The cultures supported by this form</param>
        /// <param name="message">The message to be displayed to the user</param>
        /// <param name="postbackUrl">The target URL to which the form will post back</param>
        /// <param name="cancelUrl">The target URL which the form will direct the user to for cancellation operations</param>
        public SelfServiceAccountManagementFailureForm(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, string message, string postbackUrl, string cancelUrl)
            : base(templateEngine, cultures, message, Icon.Warning, postbackUrl, cancelUrl)
        {
        }

        /// <summary>
        /// When called, this method will always return FormResult.Pending. A form won't have been submitted.
        /// </summary>
        /// <param name="httpContext">Not used.</param>
        /// <param name="formData">Not used.</param>
        /// <returns>FormResult.Pending</returns>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // Marked Complete whatever formData holds, so any post, even an empty one, ends this
            // form.
            State = FormState.Complete;
            // Not FormCompleted, because this result tells the conversation to start again rather
            // than finish or fail.
            return FormResult.Pending;
        }
    }
}
