/*
 * Runs a self-service account flow (reset password, unlock account or security-question
 * enrollment) through one password manager object, one form post at a time. The form acts as a
 * container: CurrentForm is either the form itself or a nested form (a user identification form, a
 * reset password form, a message box or a failure form), and both GetNextForm and
 * ProcessFormResponse hand off to the nested form until it finishes. Calls must alternate:
 * GetNextForm needs State Allocated and sets Rendered, and ProcessFormResponse needs Rendered and
 * sets Allocated again on most paths. ManagementState moves from IdentifyUser to ManagementTask
 * once a user has been identified, and from then on each post answers one security question.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;

using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Diagnostics;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;
using static Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms.AccountValidationResult;
using Obrotro.DeliveryServices.PasswordManager.SoapClient;
using Obrotro.DeliveryServices.PasswordManager.SoapClient.Generated;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms
{
    /// <summary>
    /// Exposes AuthenticationResult through IAuthenticationResultHolder. It is filled only when
    /// enrollment identifies the user through the nested SSPR username/password form.
    /// </summary>
    public class SelfServiceAccountManagementForm : FormBase, IAuthenticationResultHolder
    {
        /// <summary>
        /// Is both the name of the root form, and the value of the Template Id field
        /// </summary>
        public const string ManagementFormName = "PasswordManagerSSPR";

        /// <summary>
        /// Form field name for the answer
        /// </summary>
        public const string AnswerId = "answer";
        /// <summary>
        /// Form field name for the confirmation answer
        /// </summary>
        public const string ConfirmAnswerId = "confirmAnswer";

        /// <summary>
        /// Form field name for the next button
        /// </summary>
        public const string NextButtonId = "nextBtn";
        /// <summary>
        /// Form field name for the cancel button
        /// </summary>
        public const string CancelButtonId = "cancelBtn";
        /// <summary>
        /// Back link field. ProcessFormResponse acts on it only for enrollment, where it rolls back
        /// the last enrollment answer and shows the question again.
        /// </summary>
        public const string BackButtonId = "link_BackBtnId";

        /// <summary>
        /// The set of password manager credential types that require user credentials
        /// </summary>
        public static readonly string[] CredentialTypes = { CredentialType.None, CredentialType.Text };
        /// <summary>
        /// The set of password manager label types that correspond with the forms label types
        /// </summary>
        public static readonly string[] LabelTypes = { "none", "plain", "heading", "information", "warning", "error", "confirmation" };

        /// <summary>
        /// Set once in the constructor from GetLocalizedHeading. It may be null when no localiser
        /// is available or the task has no heading. It is used as the header of the question form
        /// and as the title of the unlock success message box.
        /// </summary>
        protected readonly string Heading;

        /// <summary>
        /// Recomputed on each render of this form. It is true only while the password manager is on
        /// question number 1.
        /// </summary>
        protected bool DisplayInstructionText;

        /// <summary>
        /// Shared with every nested form this class creates, so answers, rollbacks and the task
        /// setting all act on one password manager state.
        /// </summary>
        protected readonly IPasswordManager PasswordManager;
        /// <summary>
        /// Its Settings are passed to UsernameForm, and the whole object is passed to
        /// SSPRUsernamePasswordForm, which is why the constructor needs both to be non-null.
        /// </summary>
        protected readonly IExplicit Explicit;

        /// <summary>
        /// Stays null for reset and unlock until a user passes account validation or the username
        /// form supplies one. For enrollment it starts as the constructor argument and is replaced
        /// by the identity returned from the SSPR form.
        /// </summary>
        protected UserInfo User { get; set; }

        /// <summary>
        /// When this is not the form itself, GetNextForm and ProcessFormResponse forward to it. It
        /// is reset to this when the nested form completes, cancels or finishes identification.
        /// </summary>
        protected IForm CurrentForm { get; set; }

        /// <summary>
        /// Chooses between rendering the identification sub-form and rendering security questions.
        /// It changes only in the constructor and when nested identification succeeds.
        /// </summary>
        private ManagementFormState ManagementState;

        /// <summary>
        /// Constructor
        ///  User == null and Task == EnrollSecurityQuestions => user identification state
        ///  User == null and Task != EnrollSecurityQuestions => user not identified
        ///  User != null => user identified
        /// </summary>
        public SelfServiceAccountManagementForm(UserInfo userInfo, FormsTemplateEngine templateEngine, IEnumerable<System.Globalization.CultureInfo> cultures,
             IPasswordManager passwordManager, IExplicit explicitBL, string postbackUrl, string cancelUrl)
            :base(templateEngine, cultures, postbackUrl, cancelUrl, ManagementFormName, CredentialTypes)
        {
            // The password manager is needed immediately, since its Task property selects how the
            // constructor sets up state.
            if (passwordManager == null) 
            {
                throw new ArgumentNullException("passwordManager");
            }

            // Settings is checked here as well because UsernameForm needs it later.
            if (explicitBL == null || explicitBL.Settings == null) 
            {
                throw new ArgumentNullException("explicitSettings");
            }

            PasswordManager = passwordManager;
            Explicit = explicitBL;

            // Enrollment rules are different since we need a logged in user to interact with the DB API
            if (PasswordManager.Task != SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                // If userInfo == null, the user was not indentified.
                // If the account operation precondition is valid user has been identified.
                if (userInfo != null && AccountValidationResult.ValidateUser(PasswordManager, userInfo).Status == AccountValidationStatus.Success)
                {
                    // A supplied user is kept only when account validation succeeds. Otherwise
                    // User stays null and the identification step runs first.
                    User = userInfo;
                }
                // For reset and unlock, a validated user goes straight to the questions. Otherwise
                // the flow starts with the username form.
                ManagementState = (User != null ? ManagementFormState.ManagementTask : ManagementFormState.IdentifyUser);
            }
            else
            {
                // Enrollment needs a user up front, because StartUsernameForm reads
                // User.UserIdentity when it builds the SSPR username/password form.
                if (userInfo == null)
                {
                    throw new ArgumentNullException("userInfo");
                }
                // Enrollment always starts at identification, even with a user supplied, because
                // the SSPR form must authenticate that user first.
                ManagementState = ManagementFormState.IdentifyUser;
                User = userInfo;
                // Only the enrollment path passes the form's cultures to the password manager.
                PasswordManager.Cultures = Cultures;
            }
            
            // Depends on PasswordManager.Task, which the branches above have already read, so the
            // heading matches the task this form was built for.
            Heading = GetLocalizedHeading(templateEngine, cultures, PasswordManager);

            // Starts with no nested form and in the Allocated state, which the first GetNextForm
            // call requires.
            CurrentForm = this;
            State = FormState.Allocated;

            TraceHelper.Tracer.WriteInformation("Password manager based self-service account management form created.");
        }

        /// <summary>
        /// Return the localized heading for the show question and answer form.
        /// </summary>
        public static string GetLocalizedHeading(FormsTemplateEngine templateEngine, IEnumerable<System.Globalization.CultureInfo> cultures, IPasswordManager passwordManager)
        {
            // If the factory gives no localiser, the heading is null and the templates get no
            // heading text.
            var localiser = templateEngine.LocaliserFactory.Create(cultures);
            if (localiser == null)
            {
                return null;
            }

            // Each task has its own localisation key. A task other than these three falls through
            // and returns null.
            if (passwordManager.Task == SelfServiceAccountManagementTask.ResetPassword)
            {
                return localiser.GetString("PasswordManager:ResetPasswordHeading");
            }

            if (passwordManager.Task == SelfServiceAccountManagementTask.UnlockAccount)
            {
                return localiser.GetString("PasswordManager:UnlockAccountHeading");
            }

            if (passwordManager.Task == SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                return localiser.GetString("PasswordManager:EnrollSecurityQuestionsHeading");
            }

            return null;
        }

        /// <summary>
        /// Generates the next form (or redirect) to be displayed to the authenticating user
        /// </summary>
        /// <returns>The next form or redirect to be displayed to the user</returns>
        public override RenderedForm GetNextForm()
        {
            // Forwards to the nested form. When that form reports Complete, this form completes
            // too and passes the nested result through unchanged.
            if (!ReferenceEquals(CurrentForm, this))
            {
                var nextForm = CurrentForm.GetNextForm();
                if (nextForm.Complete)
                {
                    CurrentForm = this;
                    State = FormState.Complete;
                }
                return nextForm;
            }

            // Two GetNextForm calls with no ProcessFormResponse in between fail here, because the
            // first call leaves State as Rendered.
            if (State != FormState.Allocated)
            {
                throw new FormInvalidStateException();
            }

            // Set before rendering so that the next post passes the Rendered check in
            // ProcessFormResponse.
            State = FormState.Rendered;

            // Rejects any task other than the three handled below before anything is rendered.
            if (PasswordManager.Task != SelfServiceAccountManagementTask.UnlockAccount &&
                PasswordManager.Task != SelfServiceAccountManagementTask.ResetPassword &&
                PasswordManager.Task != SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                // Belt and braces
                throw new FormInvalidStateException();
            }

            if (ManagementState == ManagementFormState.IdentifyUser)
            {
                // Creates the identification sub-form and returns its first rendering. Later calls
                // reach that sub-form through the forwarding check above.
                return StartUsernameForm();
            }

            var localiser = TemplateEngine.LocaliserFactory.Create(Cultures);
            // The question number text gets the current number and the total, for example 2 and 3,
            // as format arguments, and is wrapped in bold markup.
            var questionHeading = string.Format("<b>{0}</b> ", localiser.GetString("PasswordManager:QuestionNumberText", PasswordManager.CurrentQuestionNumber, PasswordManager.NumberOfQuestions));
            DisplayInstructionText = PasswordManager.CurrentQuestionNumber == 1;

            if (PasswordManager.Task == SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                // A missing enrollment question cannot be rendered, so the call throws here
                // instead of failing later on the question list.
                var currentQuestion = PasswordManager.GetEnrollmentQuestion();
                if (currentQuestion == null)
                {
                    throw new ArgumentNullException("currentQuestion");
                }
                // The header shows the first text of the first question offered, not the heading
                // used by reset and unlock.
                var firstQuestion = currentQuestion.Question[0].Text[0].Value;
                // Maps each question text to a radio button id named by its position,
                // RadioButton_0, RadioButton_1 and so on. ProcessFormResponse parses that position
                // back out. Two questions with the same text would make Add throw.
                var questions = new Dictionary<string, string>();
                foreach (var question in currentQuestion.Question)
                {
                    questions.Add(question.Text[0].Value, string.Format("{0}_{1}", "RadioButton", questions.Count));
                }

                // When more than one question is offered, the template shows radio buttons.
                // RadioButton_0 is passed as the first id so the first question can be
                // preselected.
                var renderedForm = new RenderedForm
                {
                    Form = TemplateEngine.RenderTemplate("EnrollmentUserAnswerQuestion",
                    Cultures,
                    new
                    {
                        actionUrl = Endpoint,
                        cancelUrl = CancelEndpoint,
                        displayInstructionText = DisplayInstructionText,
                        maskAnswerFields = PasswordManager.MaskAnswerFields,
                        requireAnswerConfirmation = PasswordManager.RequireAnswerConfirmation,
                        displayMulitpleQuestions = questions.Count > 1,
                        firstRadioButtonId = "RadioButton_0",
                        securityQuestions = questions,
                        questionNumberText = questionHeading,
                        headerText = firstQuestion,
                        pmAnswerId = AnswerId,
                        pmConfirmAnswer = ConfirmAnswerId,
                        pmNextButton = NextButtonId,
                        pmCancelButton = CancelButtonId
                    },
                    Messages),
                    Complete = false
                };
                return renderedForm;
            }
            else
            {
                // Reset and unlock show one question at a time, using the template named by
                // FormName and the task heading.
                var question = PasswordManager.Question();
                return new RenderedForm
                           {
                               Form = TemplateEngine.RenderTemplate(FormName,
                                   Cultures,
                                   new
                                   {
                                       actionUrl = Endpoint,
                                       cancelUrl = CancelEndpoint,
                                       displayInstructionText = DisplayInstructionText,
                                       maskAnswerFields = PasswordManager.MaskAnswerFields,
                                       requireAnswerConfirmation = PasswordManager.RequireAnswerConfirmation,
                                       questionNumberText = questionHeading,
                                       questionText = question,
                                       headerText = Heading,
                                       pmAnswerId = AnswerId,
                                       pmConfirmAnswer = ConfirmAnswerId,
                                       pmNextButton = NextButtonId,
                                       pmCancelButton = CancelButtonId
                                   },
                                   Messages),
                               Complete = false
                           };
            }
        }

        /// <summary>
        /// Processes the form response, and 
        /// </summary>
        /// <param name="httpContext">The current HTTP context</param>
        /// <param name="formData">Form response data</param>
        public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
        {
            // While a nested form is active, the post goes to that form first, and its result
            // decides how control comes back here.
            if (!ReferenceEquals(CurrentForm, this))
            {
                var nestedFormResult = CurrentForm.ProcessFormResponse(httpContext, formData);
                if (nestedFormResult == FormResult.Pending)
                {
                    // The nested form needs more posts, so control stays with it.
                    return nestedFormResult;
                }
                else if (nestedFormResult == FormResult.Cancelled)
                {
                    // A cancel from the nested form returns control here and passes Cancelled on
                    // to the caller. State is left as it was.
                    CurrentForm = this;
                }
                else if (ManagementState == ManagementFormState.IdentifyUser)
                {
                    // Identification that ends in any result other than Success returns control
                    // here and passes that result through, leaving ManagementState unchanged.
                    if (nestedFormResult == FormResult.Success)
                    {
                        // Username password form used to identify
                        if (PasswordManager.Task == SelfServiceAccountManagementTask.EnrollSecurityQuestions)
                        {
                            var ssprForm = CurrentForm as SSPRUsernamePasswordForm;
                            if (ssprForm != null)
                            {
                                User = ssprForm.UserInfo;
                                // Both values come from the SSPR form. The state moves forward
                                // only when a user exists and the authentication result reports
                                // success.
                                AuthenticationResult = ssprForm.AuthenticationResult;
                            }
                            ManagementState = ((User != null && AuthenticationResult != null && AuthenticationResult.IsSuccess()) ? ManagementFormState.ManagementTask : ManagementFormState.IdentifyUser);
                        }
                        // Username form
                        else
                        {
                            var usernameForm = CurrentForm as UsernameForm;
                            if (usernameForm != null)
                            {
                                // For reset and unlock, any user returned by the username form is
                                // enough to move on to the questions.
                                User = usernameForm.UserInfo;
                            }
                            ManagementState = (User != null ? ManagementFormState.ManagementTask : ManagementFormState.IdentifyUser);
                        }
                        // Turns the nested Success into Pending so the outer conversation keeps
                        // going. Allocated lets the next GetNextForm render the first security
                        // question, or the identification form again if the state did not advance.
                        nestedFormResult = FormResult.Pending;
                        State = FormState.Allocated;
                    }

                    CurrentForm = this;
                }
                else
                {
                    // Once questions are under way, any nested result other than Pending or
                    // Cancelled ends the whole form, for example after a message box or the reset
                    // password form completes.
                    CurrentForm = this;
                    State = FormState.Complete;
                }

                return nestedFormResult;
            }

            // Only a post that answers this form's own rendering is accepted here.
            if (State != FormState.Rendered)
            {
                throw new FormInvalidStateException();
            }

            // Clears messages from the previous post so the next rendering shows only errors from
            // this one.
            Messages.Clear();

            // Check to see if we have gone 'back' while we are still processing a real form
            if (formData.IsFieldPresent(BackButtonId)
                && this.PasswordManager.Task == SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                // Handled before field verification, so a back post that has no answer or next
                // field still works.
                this.PasswordManager.RollbackEnrollmentAnswer();
                State = FormState.Allocated;
                return FormResult.Pending;
            }

            if (!VerifyFormFields(formData))
            {
                TraceHelper.Tracer.WriteError("Failed to form response did not contain the required fields.");
                // The failure form becomes the current form, and Pending makes the next
                // GetNextForm render it.
                CurrentForm = CreateFailureForm(ExplicitFormsMessages.MissingRequiredFieldsKey);
                return FormResult.Pending;
            }

            // Check for cancel button activation
            if (formData.IsFieldPresent(CancelButtonId))
            {
                // Cancel is checked only after VerifyFormFields, which lets a post through when
                // the cancel field alone is present.
                return FormResult.Cancelled;
            }

            var answer = formData[AnswerId];

            // Check for and validate answer confirmation value
            if (formData.IsFieldPresent(ConfirmAnswerId))
            {
                var answerConfirmation = formData[ConfirmAnswerId];
                // An ordinal comparison, so "Blue" and "blue" count as different answers and the
                // question is shown again with an error on both fields.
                if (!answer.Equals(answerConfirmation, StringComparison.Ordinal)) // Must be an exact match
                {
                    Messages.Add(new FormsMessage
                    {
                        MessageType = LabelType.error,
                        LocalisationKey = "PasswordManager:DifferentAnswers",
                        FieldIds = new string[] { AnswerId, ConfirmAnswerId },
                    });

                    {
                        State = FormState.Allocated;
                        return FormResult.Pending;
                    }
                }
            }

            // Validate answer
            if (answer.Length == 0 || answer.Any(char.IsControl))
            {
                // Rejects empty answers and any answer that contains a control character, such as
                // a tab or newline, before anything reaches the password manager.
                Messages.Add(new FormsMessage
                {
                    MessageType = LabelType.error,
                    LocalisationKey = "PasswordManager:InvalidEnrollmentAnswerText",
                    FieldIds = new string[] { AnswerId }
                });

                State = FormState.Allocated;
                return FormResult.Pending;
            }

            if (PasswordManager.Task == SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                // Starts from the first offered question. This is also the choice when the post
                // has no questionId field, as with a single question and no radio buttons.
                var currentQuestion = this.PasswordManager.GetEnrollmentQuestion();
                var selectedQuestion = currentQuestion.Question[0];

                if (formData.IsFieldPresent("questionId"))
                {
                    // Parses the position out of the radio id built in GetNextForm, for example
                    // RadioButton_2 gives 2. A value of 0 up to the question count minus one is
                    // accepted, and anything else throws, including a non-numeric suffix through
                    // int.Parse.
                    var questionId = formData["questionId"];
                    if (!questionId.StartsWith("RadioButton_"))
                    {
                        throw new FormInvalidStateException();
                    }
                    var questionIdInt = int.Parse(questionId.Replace("RadioButton_", ""));
                    if (questionIdInt < 0 || questionIdInt >= currentQuestion.Question.Count())
                    {
                        throw new FormInvalidStateException();
                    }
                    selectedQuestion = currentQuestion.Question[questionIdInt];
                }

                // The minimum length is set per question, so switching the selected question can
                // change whether the same answer passes.
                if (answer.Length < selectedQuestion.minAnswerLength)
                {
                    Messages.Add(new FormsMessage
                    {
                        MessageType = LabelType.error,
                        LocalisationKey = "PasswordManager:MinimumNumberOfCharactersRequired",
                        FieldIds = new string[] { AnswerId }
                    });

                    State = FormState.Allocated;
                    return FormResult.Pending;
                }

                try
                {
                    // Any exception from the enrollment call leads to an error message box and
                    // does not end the form with an exception.
                    this.PasswordManager.AnswerEnrollmentQuestion(answer, selectedQuestion);
                }
                catch (Exception)
                {
                    //The generated enrollment SOAP exception does not have a default no-arg constructor so we can't explicitly check for it.
                    //For now, just assume and exception this broad means the enrollment process is not configured correctly
                    CurrentForm = new MessageBox(TemplateEngine,
                        Cultures,
                        "PasswordManager:SecurityQuestionEnrollmentFailed",
                        MessageBox.Icon.Error,
                        Endpoint,
                        CancelEndpoint);
                    State = FormState.Allocated;
                    return FormResult.Pending;
                }

                // IsAuthenticated becoming true after an answer is taken to mean that enrollment
                // has finished, and a confirmation message box is shown.
                if (PasswordManager.IsAuthenticated)
                {
                    CurrentForm = new MessageBox(TemplateEngine,
                        Cultures,
                        "PasswordManager:SecurityQuestionEnrollmentSucceeded",
                        MessageBox.Icon.Confirmation,
                        Endpoint,
                        CancelEndpoint);
                    State = FormState.Allocated;
                    return FormResult.Pending;
                }
                else
                {
                    // Expect more enrollment questions, carry on
                    State = FormState.Allocated;
                    // Keeps CurrentForm as this, so the next GetNextForm renders the next
                    // enrollment question.
                    return FormResult.Pending;
                }
            }
            else //SelfService.ResetPassword || SelfService.UnlockAccount
            {
                try
                {
                    // May throw the exceptions handled below. After a correct answer,
                    // IsAuthenticated tells whether every required question has now been answered.
                    PasswordManager.Answer(answer);
                    if (PasswordManager.IsAuthenticated) // login/pw retrieval scenario, OR security questions phase of reset password
                    {
                        switch (PasswordManager.Task) // catch the security question phase of reset password
                        {
                            // Reset moves on to the form for choosing a new password, sharing the
                            // same user and password manager.
                            case SelfServiceAccountManagementTask.ResetPassword: CurrentForm = new ResetPasswordForm(TemplateEngine, Cultures, User, PasswordManager, Endpoint, CancelEndpoint); // security question phase of reset
                                break;

                            // Unlock runs straight away and sets CurrentForm to a result message
                            // box.
                            case SelfServiceAccountManagementTask.UnlockAccount: AttemptUnlockAccount();
                                break;
                        }
                    }
                }
                catch (IncorrectAnswerException ex)
                {
                    // While attempts remain, the same flow shows the next question again with an
                    // inline error. At zero, a message box replaces the questions.
                    if (ex.getAttemptsRemaining() > 0)
                    {
                        Messages.Add(new FormsMessage
                        {
                            MessageType = LabelType.error,
                            LocalisationKey = "PasswordManager:IncorrectAnswerText",
                            FieldIds = new string[] { AnswerId }
                        });
                    }
                    else
                    {
                        CurrentForm = new MessageBox(TemplateEngine,
                                                     Cultures,
                                                     "PasswordManager:AllowedAttemptsReached",
                                                     MessageBox.Icon.Error,
                                                     Endpoint,
                                                     CancelEndpoint);
                    }
                }
                catch (ServiceCommunicationException ex)
                {
                    // Communication failures are logged before the generic not-allowed message is
                    // shown.
                    PasswordManagerLogger.PasswordManagerCommunicationFailed(ex);

                    CurrentForm = new MessageBox(TemplateEngine,
                                                 Cultures,
                                                 ExplicitFormsMessages.SelfServiceNotAllowed,
                                                 MessageBox.Icon.Error,
                                                 Endpoint,
                                                 CancelEndpoint);
                }
                catch (UserLockedOutException)
                {
                    CurrentForm = new MessageBox(TemplateEngine,
                                                 Cultures,
                                                 "PasswordManager:AllowedAttemptsReached",
                                                 MessageBox.Icon.Error,
                                                 Endpoint,
                                                 CancelEndpoint);
                }
                catch (TaskDeniedException)
                {
                    CurrentForm = new MessageBox(TemplateEngine,
                                                 Cultures,
                                                 ExplicitFormsMessages.SelfServiceNotAllowed,
                                                 MessageBox.Icon.Error,
                                                 Endpoint,
                                                 CancelEndpoint);
                }
            }

            // Every reset and unlock path ends here. The next GetNextForm then renders the next
            // question if CurrentForm is still this, or otherwise forwards to the reset form or
            // message box set above.
            State = FormState.Allocated;
            return FormResult.Pending;

        }

        /// <summary>
        /// Attempts to unlock the user account, and navigates to the appropriate message forms depending
        /// on the result of the unlock account operation.
        /// </summary>
        private void AttemptUnlockAccount()
        {
            try
            {
                // The unlock happens only after all questions are answered, which
                // ProcessFormResponse checks through IsAuthenticated.
                PasswordManager.UnlockAccount();

                // Uses the task heading as the message box title, unlike the error boxes.
                CurrentForm = new MessageBox(TemplateEngine,
                                             Cultures,
                                             "PasswordManager:AllQuestionsAnsweredUnlockAccountSucceeded",
                                             MessageBox.Icon.Confirmation,
                                             Endpoint,
                                             CancelEndpoint,
                                             Heading);
            }
            catch (ServiceCommunicationException ex)
            {
                // Logged the same way as communication failures during answering.
                PasswordManagerLogger.PasswordManagerCommunicationFailed(ex);
                CurrentForm = new MessageBox(TemplateEngine,
                                             Cultures,
                                             ExplicitFormsMessages.SelfServiceNotAllowed,
                                             MessageBox.Icon.Error,
                                             Endpoint,
                                             CancelEndpoint);
            }
            catch (TaskDeniedException)
            {
                // A denied unlock gets its own message, separate from the general self-service
                // denial.
                CurrentForm = new MessageBox(TemplateEngine,
                                             Cultures,
                                             ExplicitFormsMessages.AccountUnlockFailed,
                                             MessageBox.Icon.Error,
                                             Endpoint,
                                             CancelEndpoint);
            }
        }

        /// <summary>
        /// Generates the appropriate username/password form with the appropriate SSPR style.
        /// </summary>
        /// <returns>A rendered embedded username password form.</returns>
        protected RenderedForm StartUsernameForm()
        {
            if (PasswordManager.Task == SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                // User cannot be null here, because the constructor throws for enrollment when no
                // user is supplied.
                CurrentForm = new SSPRUsernamePasswordForm(TemplateEngine, Cultures, Endpoint, CancelEndpoint, Explicit, PasswordManager, User.UserIdentity);
            }
            else
            {
                // User may be null here. The form sets UserInfo, and ProcessFormResponse reads it
                // back after identification.
                CurrentForm = new UsernameForm(TemplateEngine, Cultures, User, PasswordManager, Explicit.Settings, Endpoint, CancelEndpoint);
            }
            // Renders the nested form's first page at once, so the caller gets it from this same
            // GetNextForm call.
            return CurrentForm.GetNextForm();
        }

        /// <summary>
        /// Create the form for when a bad configuration is detected.
        /// </summary>
        /// <param name="localisationKey">Key into the failure translations file</param>
        protected IForm CreateFailureForm(string localisationKey)
        {
            // A null, empty or whitespace key falls back to the generic unknown-failure text.
            localisationKey = string.IsNullOrWhiteSpace(localisationKey)
                                  ? ExplicitFormsMessages.UnknownFailureTextKey
                                  : localisationKey;
            return new FailureMessageForm(
                TemplateEngine,
                Cultures,
                new[]
                    {
                        new FormsMessage
                            {
                                MessageType = LabelType.error,
                                LocalisationKey = localisationKey
                            }
                    },
                Endpoint,
                CancelEndpoint);
        }

        /// <summary>
        /// Verifies that the required form data fields are present and valid. 
        /// </summary>
        /// <param name="formData">Form data</param>
        /// <returns>True if all required form data fields are present and valid</returns>
        protected virtual bool VerifyFormFields(NameValueCollection formData)
        {
            // && binds tighter than ||, so the check passes when both the answer and next fields
            // are present, or when the cancel field is present on its own. Null form data fails.
            return (formData != null) &&
                   (formData.IsFieldPresent(AnswerId) &&
                    formData.IsFieldPresent(NextButtonId) ||
                    formData.IsFieldPresent(CancelButtonId));
        }

        /// <summary>
        /// Stays null unless enrollment identification succeeded through the SSPR username/password
        /// form.
        /// </summary>
        public AuthenticationResult AuthenticationResult { get; protected set; }

        /// <summary>
        /// IdentifyUser means a nested identification form still has to supply the user.
        /// ManagementTask means security questions are being asked.
        /// </summary>
        private enum ManagementFormState
        {
            IdentifyUser,
            ManagementTask
        };
    }
}
