/*
 * A form that renders one named template and ends the exchange: GetNextForm returns the rendered
 * page marked Complete, and any postback is rejected. The constructor checks the engine, template
 * name and credential list before storing anything, then sets State to Incomplete. The short
 * constructor requires only CredentialType.None and leaves status, result and log key to their
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms
{
    public class TerminalForm : IForm
    {
        protected FormsTemplateEngine TemplateEngine { get; private set; }
        protected IEnumerable<CultureInfo> Cultures { get; private set; }
        protected string LogMessageKey { get; set; }
        protected string ClientStatus { get; set; }
        protected string ClientResult { get; set; }
        private readonly string FormName;
        public TerminalForm(FormsTemplateEngine templateEngine, string formName, IEnumerable<string> requiredCredentialTypes, IEnumerable<CultureInfo> cultures, string clientStatus, string clientResult, string logMessageKey = null)
        {
            if (templateEngine == null)
            {
                throw new ArgumentNullException("templateEngine");
            }

            // An empty name is reported with ArgumentNullException, the same as a null name.
            if (String.IsNullOrEmpty(formName))
            {
                throw new ArgumentNullException("formName");
            }

            // An unknown template name fails here with ArgumentOutOfRangeException instead of
            // failing later at render time.
            if (!templateEngine.TemplateExists(formName))
            {
                throw new ArgumentOutOfRangeException("formName");
            }

            if (requiredCredentialTypes == null)
            {
                throw new ArgumentNullException("requiredCredentialTypes");
            }

            // The sequence is copied so it is enumerated only once and later changes by the caller
            // are not seen. At least one credential type is required.
            var creds = new List<string>(requiredCredentialTypes);
            if (!creds.Any())
            {
                throw new ArgumentOutOfRangeException("requiredCredentialTypes");
            }

            TemplateEngine = templateEngine;
            FormName = formName;
            RequiredCredentialTypes = creds;
            LogMessageKey = logMessageKey;
            Cultures = cultures;
            // A null or empty status defaults to "success" and a null or empty result defaults to
            // "fail", and both are passed into the template model.
            ClientStatus = string.IsNullOrEmpty(clientStatus) ? "success" : clientStatus;
            ClientResult = string.IsNullOrEmpty(clientResult) ? "fail" : clientResult;

            // Now that the object is initialized, set the state to Incomplete
            State = FormState.Incomplete;
        }

        public TerminalForm(FormsTemplateEngine templateEngine, string formName, IEnumerable<CultureInfo> cultures)
            : this(templateEngine, formName, new[] { CredentialType.None }, cultures, null, null, null)
        {
        }

        public virtual RenderedForm GetNextForm()
        {
            // Nothing in this class moves State out of Incomplete, so repeated calls render again
            // unless a subclass changes State.
            if (State != FormState.Incomplete)
            {
                throw new DeliveryServices.Authentication.Forms.Engine.Interfaces.FormInvalidStateException();
            }

            var additionalModelData = new Dictionary<string, object>
            {
                { "ClientResult", ClientResult }, 
                { "ClientStatus", ClientStatus },
            };

            // The log key is added only when it is non-empty, so the template finds no entry
            // rather than a null value.
            if (!String.IsNullOrEmpty(LogMessageKey))
            {
                additionalModelData.Add("LogMessageValueKey", LogMessageKey);
            }
            
            // Complete is set to true, which marks this rendering as the last form in the
            // sequence.
            return new RenderedForm
            {
                Form = TemplateEngine.RenderTemplate(FormName, Cultures, additionalModelData, null),
                Complete = true
            };

        }

        public virtual FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // Any posted response throws, whatever the current state, because a terminal form
            // takes no input.
            throw new DeliveryServices.Authentication.Forms.Engine.Interfaces.FormInvalidStateException();
        }

        public IEnumerable<string> RequiredCredentialTypes { get; private set; }
        public FormState State { get; protected set; }
    }
}
