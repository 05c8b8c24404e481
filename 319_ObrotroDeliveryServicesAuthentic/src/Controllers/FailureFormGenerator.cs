using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Properties;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers
{
    /// <summary>
    /// Simple static class that exposes a method to generate a standard failure form (500) level
    /// error for any Obrotro.DeliveryServices.Authentication.Forms controller
    /// </summary>
    public static class FailureFormGenerator
    {
        /// <summary>
        /// Exposes a method to generate the standard failure form to any Obrotro.DeliveryServices.Authentication.Forms derived controller
        /// </summary>
        /// <param name="requestedCultures">the collection of cultures to derive the authentication engine to use</param>
        /// <param name="availableCultures">the collection of cultures provided by framework</param>
        /// <param name="clientStatus">Optional client status</param>
        /// <param name="clientResult">Optional client result</param>
        /// <param name="messageKey">Optional Localization key for the message to be canned on the form</param>
        /// <returns>ActionResult containing the XML form output by the authentication engine representing the bad news</returns>
        public static ActionResult GetFailureFormActionResult(
            IEnumerable<CultureInfo> requestedCultures,
            IEnumerable<CultureInfo> availableCultures,
            string clientStatus = null,
            string clientResult = null,
            string messageKey = null)
        {
            FormsTemplateEngine templateEngine = ServiceLocation.GetInstanceOrDefault<FormsTemplateEngine>();
            if (templateEngine == null)
            {
                throw new ConfigurationErrorsException(Resources.FormsTemplateEngineNotInServiceLocator);
            }

            CultureInfo[] requestedCulturesArray = requestedCultures.ToArray();

            var FailureForm = new FailureForm(templateEngine, requestedCulturesArray, clientStatus, clientResult, messageKey);

            // Render the form into the action result
            return ConversationEngine.FormActionResult(FailureForm.GetNextForm(), requestedCulturesArray, availableCultures);
        }
    }
}
