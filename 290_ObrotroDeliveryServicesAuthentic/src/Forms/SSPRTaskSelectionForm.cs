/*
 * Renders a form that lets the user choose between unlocking an account and resetting a password,
 * then records that choice. GetNextForm renders the template once. After a failed submission it
 * hands rendering to a failure message form held in CurrentForm until that form reports
 * completion. ProcessFormResponse checks the posted fields, turns a cancel press into Cancelled,
 * and otherwise stores the posted task value and completes. Callers then read the outcome through
 * IsUnlockAccount and IsResetPassword.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Label = Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label.LabelType;
using ObrotroForms = Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;

#endregion

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms
{
    public class SsprTaskSelectionForm : FormBase
    {
        /// <summary>
        /// These ids are passed to the template model and also looked up in the posted data, so the
        /// names checked on postback are the same values the template receives.
        /// </summary>
        public const string SsprTaskSelectionFormName = "SsprTaskSelection";
        public const string PerformSelectedTaskButtonId = "StartSsprSelectedTaskBtn";
        public const string SsprSelectedTaskId = "SsprTaskSelectionRadioBtn";
        public const string CancelButtonId = "cancelBtn";

        /// <summary>
        /// Starts as the constructor's initialTask and is then overwritten with the raw posted
        /// value. Any value other than the two known ones makes both Is checks return false.
        /// </summary>
        public string SelectedTask { get; private set; }

        /// <summary>
        /// Holds either this form or a pending failure form; GetNextForm delegates to it whenever
        /// it is not this.
        /// </summary>
        protected IForm CurrentForm { get; set; }

        /// <summary>
        /// Maps each localisation key to the value the user submits. The keys spell out the
        /// ExplicitFormsCommon: prefix literally rather than using ResourceBundle.
        /// </summary>
        private readonly Dictionary<string, string> RadioButtonKeyValues =
            new Dictionary<string, string>()
            {
                {"ExplicitFormsCommon:SsprChooseUnlockAccount", "unlockAccount"},
                {"ExplicitFormsCommon:SsprChooseResetPassword", "resetPassword"}
            };

        public SsprTaskSelectionForm(FormsTemplateEngine templateEngine,
            IEnumerable<CultureInfo> cultures, string postbackUrl,
            string cancelUrl, string initialTask = "unlockAccount")
            : base(templateEngine, cultures, postbackUrl, cancelUrl, SsprTaskSelectionFormName, new[] { CredentialType.Text })
        {
            CurrentForm = this;
            SelectedTask = initialTask;
        }

        public override RenderedForm GetNextForm()
        {
            // A failure form is active, so its rendered output is returned. When it reports
            // Complete, control returns to this form, which is then marked Complete too instead of
            // being rendered again.
            if (CurrentForm != this)
            {
                var nextForm = CurrentForm.GetNextForm();
                if (nextForm.Complete)
                {
                    CurrentForm = this;
                    State = FormState.Complete;
                }

                return nextForm;
            }
            // Rendering is only allowed from Allocated. The next line moves State to Rendered, so
            // a second call with no failure in between throws.
            if (State != FormState.Allocated) throw new FormInvalidStateException();
            State = FormState.Rendered;
            return new RenderedForm()
            {
                Form = TemplateEngine.RenderTemplate(
                    FormName,
                    Cultures,
                    new
                    {
                        Endpoint = Endpoint,
                        CancelEndpoint = CancelEndpoint,
                        SelectedTask = SelectedTask,
                        RadioButtonKeyValues = RadioButtonKeyValues,
                        SsprSelectedTaskId = SsprSelectedTaskId,
                        PerformSelectedTaskButtonId = PerformSelectedTaskButtonId,
                        CancelButtonId = CancelButtonId
                    }),
                Complete = false
            };
        }

        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            if (!VerifyFormFields(formData))
            {
                // The new form shows the missing-fields error. Pending tells the caller to ask for
                // the next form, which GetNextForm then takes from CurrentForm.
                CurrentForm = CreateFailureForm(ExplicitFormsMessages.MissingRequiredFieldsKey);
                return FormResult.Pending;
            }
            // Cancel is checked before the task value is read, and State is left unchanged.
            if (formData.IsFieldPresent(CancelButtonId))
            {
                return FormResult.Cancelled;
            }
            SelectedTask = formData[SsprSelectedTaskId];
            State = FormState.Complete;
            return FormResult.Success;
        }

        protected IForm CreateFailureForm(string localisationKey)
        {
            // A null, empty or whitespace key falls back to UnknownFailureTextKey, so the failure
            // form always has a message to show.
            localisationKey = string.IsNullOrWhiteSpace(localisationKey) ? ExplicitFormsMessages.UnknownFailureTextKey : localisationKey;

            return new ObrotroForms.FailureMessageForm(TemplateEngine, Cultures, new[]
            {
                new FormsMessage
                {
                    MessageType = Label.error,
                    LocalisationKey = localisationKey
                }
            }, Endpoint, CancelEndpoint);
        }

        public bool IsUnlockAccount()
        {
            return "unlockAccount".Equals(SelectedTask, StringComparison.Ordinal);
        }

        public bool IsResetPassword()
        {
            return "resetPassword".Equals(SelectedTask, StringComparison.Ordinal);
        }

        private static bool VerifyFormFields(NameValueCollection formData)
        {
            // && binds tighter than ||, so the check passes when the cancel button is present, or
            // when both the task field and the perform button are present. For example, a task
            // value posted without the perform button fails.
            return formData != null && formData.IsFieldPresent(CancelButtonId) ||
                                        formData.IsFieldPresent(SsprSelectedTaskId)
                                        && formData.IsFieldPresent(PerformSelectedTaskButtonId);
        }
    }
}
