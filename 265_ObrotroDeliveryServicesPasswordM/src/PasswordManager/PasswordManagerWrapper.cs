/*
 * Runs a question-based self-service flow against the password manager's SOAP services.
 * ValidateUser opens authentication and stores a token and the first question, and Answer posts
 * each answer until the service reports completion; after that, UnlockAccount or ResetPassword can
 * run. A separate enrollment path works the same way: ValidateEnrollmentUser signs in through NTLM
 * and fetches a questionnaire, then GetEnrollmentQuestion, AnswerEnrollmentQuestion and
 * RollbackEnrollmentAnswer fill a fixed-size answer array that is sent in one call after the last
 * answer. The token, the questions and the enrollment data live in fields shared across calls, so
 * one instance carries one user's conversation and the methods must be called in that order.
 * Recognised service faults are rethrown as domain exceptions, and every other failure is wrapped
 * in ServiceCommunicationException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Text;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.PasswordManager.Configuration.Model;
using Obrotro.DeliveryServices.PasswordManager.SoapClient;
using Obrotro.DeliveryServices.PasswordManager.SoapClient.Generated;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager
{
    public class PasswordManagerWrapper : IPasswordManager
    {
        #region readonly

        /// <summary>
        /// The proxies are created once per instance. Their Url is assigned by ValidateUser,
        /// ValidateEnrollmentUser or QueryUserConfiguration before the matching flow calls them.
        /// </summary>
        private readonly AuthSvcSoap authSvc = new AuthSvcSoap();
        private readonly PwdResetSvcSoap pwdResetSvc = new PwdResetSvcSoap();
        private readonly KeyRecoverySvcSoap keyRecSvc = new KeyRecoverySvcSoap();
        private readonly NTLMAuthSvc WindowsAuthSvc = new NTLMAuthSvc();
        private readonly EnrollmentSvc enrollmentSvc = new EnrollmentSvc();
        private readonly QueryUserStatusSvc queryUserConfigurationSvc = new QueryUserStatusSvc();

        #endregion

        /// <summary>
        /// The auth calls take this token by ref, so the service can replace it on each step. It is
        /// null until a validate method runs, and enrollment sets it back to null after it submits.
        /// </summary>
        private string authToken;
        private QuestionType currentQuestion;
        /// <summary>
        /// The version id from the first auth question; buildAnswerToQuestion echoes it in every
        /// answer.
        /// </summary>
        private string questionVersionId;
        /// <summary>
        /// Set only when the completing answer returns a string item. ResetPassword passes it to
        /// StoreUKR.
        /// </summary>
        private string keyRecoveryData;
        /// <summary>
        /// Enrollment state created by ValidateEnrollmentUser and cleared after the final answer is
        /// submitted.
        /// </summary>
        private EnrollQuestionnaire enrollQuestionnaire;
        private EnrollAnswers enrollAnswers;

        private const string AuthSvcEndpoint = "AuthSvc.asmx";
        private const string PwdResetSvcEndpoint = "PwdResetSvc.asmx";
        private const string KeyRecoverySvcEndpoint = "KeyRecoverySvc.asmx";
        private const string WindowsAuthSvcEndPoint = "NTLMAuthSvc.asmx";
        private const string EnrollmentSvcEndPoint = "EnrollmentSvc.asmx";
        private const string QueryUserConfigurationSvcEndPoint = "QueryUserStatusSvc.asmx";

        /// <summary>
        /// The name under which ResetPassword stores the new password through StoreUKR.
        /// </summary>
        private const string UkrName = "QBA";

        public SelfServiceAccountManagementTask Task { get; set; }
        public PasswordManagerSettings Settings { get; set; }
        /// <summary>
        /// Question numbers are 1-based. A value of 0 means no question is pending, either before
        /// validation or after completion.
        /// </summary>
        public int NumberOfQuestions { get; private set; }
        public int CurrentQuestionNumber { get; private set; }

        /// <summary>
        /// Whether or not the current user has passed servicde authentication
        /// </summary>
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// ValidateUser changes this only when the service marks the flag as specified, so a value
        /// from an earlier call on the same instance can carry over.
        /// </summary>
        public bool MaskAnswerFields { get; private set; }

        //Gets and sets an ordered list of the localization culture info that's supported when user does not select a language
        public IEnumerable<CultureInfo> Cultures { get; set; }

        /// <summary>
        /// Follows the same rule as MaskAnswerFields: ValidateUser keeps the old value when the
        /// service leaves the flag unspecified, and enrollment always overwrites it.
        /// </summary>
        public bool RequireAnswerConfirmation { get; private set; }

        /// <summary>
        /// Starts question authentication for the user and loads the first question. It needs
        /// Settings and a Task other than None to be set beforehand.
        /// </summary>
        public void ValidateUser(string username, string domain)
        {
            //double-checked some of the preconditions anyway

            var baseURL = this.Settings.PasswordManagerEndpoint;

            if (username == null)
            {
                throw new ArgumentNullException("username");
            }
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }
            if (baseURL == null)
            {
                throw new InvalidOperationException("baseURL");
            }
            if (Task == SelfServiceAccountManagementTask.None)
            {
                throw new InvalidOperationException("Task");
            }

            // Adds a slash only when one is missing, so base URLs with or without it produce the
            // same endpoint URLs.
            var validatedBaseUrl = baseURL.EndsWith("/") ? baseURL : baseURL + "/";

            try
            {
                // The Uri is built only as a format check and is then discarded. A malformed
                // setting surfaces as ServiceCommunicationException carrying the raw value.
                new Uri(validatedBaseUrl);
            }
            catch (UriFormatException e)
            {
                throw new ServiceCommunicationException(baseURL, e);
            }

            // Only the three question-flow proxies are pointed here; ValidateEnrollmentUser sets
            // the NTLM and enrollment URLs.
            this.authSvc.Url = validatedBaseUrl + AuthSvcEndpoint;
            this.pwdResetSvc.Url = validatedBaseUrl + PwdResetSvcEndpoint;
            this.keyRecSvc.Url = validatedBaseUrl + KeyRecoverySvcEndpoint;

            //reset any state variables

            this.authToken = null;
            
            try
            {
                // The version, the identity and the requested services are each sent as XML. The
                // XML reply holds the first question, the question count and the display flags.
                var authQuestion = AuthQuestionType.FromXml
                (
                    this.authSvc.StartAuthenticateQBA2
                    (
                        ref this.authToken,
                        this.getClientVersion().ToXml(),
                        this.getIdentityData(username, domain).ToXml(),
                        this.getRequestedServices(Task).ToXml()
                    )
                );

                this.questionVersionId = authQuestion.versionId;
                this.NumberOfQuestions = authQuestion.questionCount;
                // Numbering restarts at 1 for each new validation, and Answer increments it.
                this.CurrentQuestionNumber = 1;
                this.currentQuestion = authQuestion.Question;
                if (authQuestion.maskAuthAnswersSpecified)
                {
                    MaskAnswerFields = authQuestion.maskAuthAnswers;    
                }
                
                if (authQuestion.confirmAuthAnswersSpecified)
                {
                    RequireAnswerConfirmation = authQuestion.confirmAuthAnswers;
                }

                // Authentication stays false until Answer sees the service report completion.
                this.IsAuthenticated = false;
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                // Only TaskDenied and UserLockedOut faults reach the caller as themselves. Any
                // other fault, including one the converter cannot map, is wrapped.
                var passwordManagerException = SoapFaultConverter.convertToException(e.Message);
                if (passwordManagerException != null)
                {
                    if (passwordManagerException is TaskDeniedException || passwordManagerException is UserLockedOutException)
                    {
                        throw passwordManagerException;
                    }
                }
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }
            catch (Exception e)
            {
                // Any other failure, such as a parse error in the reply, is wrapped as well.
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }
        }

        public string Question()
        {
            // Returns the first text entry of the pending question, or null once authentication
            // has completed or before it has started.
            return currentQuestion == null ? null : currentQuestion.Text[0].Value;
        }

        /// <summary>
        /// Helper method that performs the answer logic provided the parameters retrieved
        /// from the UI.
        /// </summary>
        /// <param name="answerText">The answer provided by the user when asked the question</param>
        public void Answer(string answerText)
        {
            try
            {
                // If no question is pending, building the answer throws inside this try, so the
                // caller sees ServiceCommunicationException.
                var authAnswer = this.buildAnswerToQuestion(currentQuestion, answerText);

                var nextQuestionState = NextQuestionStateType.FromXml
                (
                    this.authSvc.AuthenticateQBA2
                    (
                        ref this.authToken,
                        this.getClientVersion().ToXml(),
                        authAnswer.ToXml()
                    )
                );

                // On completion the question state is cleared and the number drops to 0. The key
                // recovery data is kept for ResetPassword.
                if (nextQuestionState.authCompleteSpecified && nextQuestionState.authComplete)
                {
                    this.IsAuthenticated = true;
                    this.CurrentQuestionNumber = 0;
                    this.currentQuestion = null;

                    if (nextQuestionState.Item is string)
                    {
                        this.keyRecoveryData = (string) nextQuestionState.Item;
                    }
                }
                else if (nextQuestionState.Item is QuestionType)
                {
                    this.currentQuestion = (QuestionType) nextQuestionState.Item;
                    this.CurrentQuestionNumber++;
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                var passwordManagerException = SoapFaultConverter.convertToException(e.Message);
                // IncorrectAnswer is rethrown as itself here, which lets the caller tell a wrong
                // answer apart from a service failure.
                if (passwordManagerException is TaskDeniedException || passwordManagerException is UserLockedOutException || passwordManagerException is IncorrectAnswerException)
                {
                    throw passwordManagerException;
                }
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }
            catch (Exception e)
            {
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }
        }

        public void UnlockAccount()
        {
            // Both account operations need a completed Answer sequence on this instance.
            if (!this.IsAuthenticated)
            {
                throw new TaskDeniedException("User has not been authenticated yet");
            }

            try
            {
                this.pwdResetSvc.UnlockAccount(this.authToken);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                var passwordManagerException = SoapFaultConverter.convertToException(e.Message);
                if (passwordManagerException is TaskDeniedException)
                {
                    throw passwordManagerException;
                }
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }
            catch (Exception e)
            {
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }
        }

        public void ResetPassword(string newPassword)
        {
            if (!this.IsAuthenticated)
            {
                throw new TaskDeniedException("User has not been authenticated yet");
            }

            try
            {
                // An InvalidNewPassword fault passes through so the caller can report the password
                // policy failure.
                this.pwdResetSvc.ResetDomainPassword(this.authToken, newPassword);
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                var passwordManagerException = SoapFaultConverter.convertToException(e.Message);
                if (passwordManagerException != null)
                {
                    if (passwordManagerException is TaskDeniedException || passwordManagerException is InvalidNewPasswordException)
                    {
                        throw passwordManagerException;
                    }
                }
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }
            catch (Exception e)
            {
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }

            // Runs only after the reset succeeds. The new password's UTF-8 bytes are stored under
            // UkrName together with the key recovery data from authentication.
            try
            {
                this.keyRecSvc.StoreUKR(this.authToken, this.getClientVersion().ToXml(), UkrName, this.keyRecoveryData, Encoding.UTF8.GetBytes(newPassword));
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                var passwordManagerException = SoapFaultConverter.convertToException(e.Message);
                if (passwordManagerException is TaskDeniedException)
                {
                    throw passwordManagerException;
                }
                // A UKRNotRegistered fault is ignored, so the reset still counts as successful
                // when key recovery is not registered.
                if (!(passwordManagerException is UKRNotRegisteredException))
                {
                    throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
                }
            }
            catch (Exception e)
            {
                throw new ServiceCommunicationException(this.pwdResetSvc.Url, e);
            }
        }

        /// <summary>
        /// Authenticates through NTLM with the user's password and loads the enrollment
        /// questionnaire. State is cleared before any check, so even a failed call leaves the
        /// instance reset.
        /// </summary>
        public void ValidateEnrollmentUser(string username, String domain, string password)
        {
            var baseURL = Settings.PasswordManagerEndpoint;

            //reset any state variables
            authToken = null;
            enrollQuestionnaire = null;
            enrollAnswers = null;
            NumberOfQuestions = 0;
            CurrentQuestionNumber = 0;
            IsAuthenticated = false;

            //Clear any cached credentials ( getting 401 after multiple requests )
            WindowsAuthSvc.Credentials = null;

            if (username == null)
            {
                throw new ArgumentNullException("username");
            }
            if (baseURL == null)
            {
                throw new ArgumentNullException("baseURL");
            }
            // Only the enrollment task is accepted. Unlike ValidateUser, domain is not checked for
            // null here.
            if (Task != SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                throw new InvalidOperationException("Task");
            }

            try
            {
                var validatedBaseUrl = baseURL.EndsWith("/") ? baseURL : baseURL + "/";
                new Uri(validatedBaseUrl);

                WindowsAuthSvc.Url = validatedBaseUrl + WindowsAuthSvcEndPoint;
                enrollmentSvc.Url = validatedBaseUrl + EnrollmentSvcEndPoint;
            }
            catch (UriFormatException e)
            {
                throw new ServiceCommunicationException(baseURL, e);
            }

            try
            {
                // The credentials go on the NTLM proxy, and AuthenticateNTLM fills authToken by
                // ref for the enrollment calls that follow.
                WindowsAuthSvc.Credentials = new NetworkCredential(username, password, domain);

                var identityData = getIdentityData(username, domain);
                var services = getRequestedServices(Task);

                WindowsAuthSvc.AuthenticateNTLM(identityData.ToXml(), services.ToXml(), ref authToken);
            }
            catch (WebException we)
            {
                // An HTTP 401 becomes InvalidCredentialException, meaning wrong credentials. Every
                // other web error is treated as a communication failure.
                if (we.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = we.Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new InvalidCredentialException();
                    }
                }
                throw new ServiceCommunicationException(WindowsAuthSvc.Url, we);
            }
            catch (Exception e)
            {
                throw new ServiceCommunicationException(WindowsAuthSvc.Url, e);
            }

            try
            {
                // The request is the fixed forceReEnroll document from getQuestionData, and the
                // reply is deserialized with XmlSerializer.
                var response = enrollmentSvc.GetQuestionnaire(authToken, getClientVersion().ToXml(), getQuestionData());

                var getQuestionnaireResponseSerializer = new XmlSerializer(typeof(GetQuestionnaireResponse));

                var getQuestionnaireResponse = (GetQuestionnaireResponse)getQuestionnaireResponseSerializer.Deserialize(new StringReader(response));

                enrollQuestionnaire = getQuestionnaireResponse.EnrollQuestionnaire;

                //Pre-initialize the number of answers so it is easier to index based on question number
                enrollAnswers = new EnrollAnswers();
                // The array has one slot per required answer, and answer n is stored at index n-1.
                enrollAnswers.Answer = new Answer[enrollQuestionnaire.answerCount];
                // In this generated type the flag is a string, so the literal "true" is used.
                enrollAnswers.requestUKRData = "true";
                enrollAnswers.versionId = enrollQuestionnaire.versionId;

                MaskAnswerFields = enrollQuestionnaire.maskEnrollAnswers;

                RequireAnswerConfirmation = enrollQuestionnaire.confirmEnrollAnswers;

                NumberOfQuestions = enrollQuestionnaire.answerCount;
                CurrentQuestionNumber = 1;
            }
            catch (Exception e)
            {
                throw new ServiceCommunicationException(enrollmentSvc.Url, e);
            }
        }

        /// <summary>
        /// Returns a copy of the question group that covers the current question number. Questions
        /// already answered are removed, and each remaining question keeps its text in one chosen
        /// language.
        /// </summary>
        public QuestionGroup GetEnrollmentQuestion()
        {
            if (enrollQuestionnaire == null)
            {
                throw new ArgumentNullException("enrollQuestionnaire");
            }
            if (CurrentQuestionNumber < 1 || CurrentQuestionNumber > enrollQuestionnaire.answerCount)
            {
                throw new ArgumentOutOfRangeException("CurrentQuestionNumber");
            }

            var questionGroupSerialiser = new XmlSerializer(typeof(QuestionGroup));

            //For some reason, the XMLSerializer does not convert field "id" into "XXX.QuestionGroup[getQuestionGroupIndex()].id"
            //within the QuestionGroup object passed in as opposed to XXX.id which causes a null pointer - workaround so serialization/deserialization manually
            var stringWriter = new StringWriter();
            // Serializing and then deserializing produces a deep copy, so the filtering below
            // never changes enrollQuestionnaire itself.
            questionGroupSerialiser.Serialize(stringWriter, enrollQuestionnaire.QuestionGroup[getQuestionGroupIndex()]);
            var selectedQuestionGroup = (QuestionGroup) questionGroupSerialiser.Deserialize(new StringReader(stringWriter.ToString()));

            //Remove all questions that have been answered
            selectedQuestionGroup.Question = selectedQuestionGroup.Question.Where((q) =>
            {
                // Checks only the answers already given. On question 3, indexes 0 and 1 are
                // compared with each question id.
                for (var i = 0; i < CurrentQuestionNumber - 1; i++)
                {
                    if (enrollAnswers.Answer[i].questionId == q.id)
                        return false;
                }
                return true;
            }).ToArray();

            foreach (var question in selectedQuestionGroup.Question)
            {
                //Goes through all enabled cultures and filters out supported ones
                Text[] filteredText = null;

                // Cultures are tried in order, and the first one whose two-letter language matches
                // any text wins. Each langId is read as hexadecimal, so "409" becomes 1033 before
                // it is used as a culture id.
                foreach (var culture in Cultures)
                {
                    filteredText = question.Text.Where(
                        t => new CultureInfo(Convert.ToInt32(t.langId, 16)).TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName
                        ).ToArray();
                    if (filteredText.Length > 0)
                        break;
                }

                //Else, goes for default
                if (filteredText == null || filteredText.Length == 0)
                {
                    // If no configured culture matches, the text in the questionnaire's default
                    // language is used.
                    filteredText = question.Text.Where(target => 
                        new CultureInfo(Convert.ToInt32(target.langId, 16)).TwoLetterISOLanguageName ==
                        new CultureInfo(Convert.ToInt32(enrollQuestionnaire.defaultLangId, 16)).TwoLetterISOLanguageName
                    ).ToArray();
                }

                // A question with no text in any accepted language stops the whole call.
                if (filteredText.Length == 0)
                {
                    throw new ArgumentNullException("GetEnrollmentQuestion.text");
                }

                question.Text = filteredText;
            }

            return selectedQuestionGroup;
        }

        /// <summary>
        /// Records the answer for the current question. When it is the last one, all answers are
        /// submitted and the enrollment state is cleared; otherwise the flow moves on to the next
        /// question.
        /// </summary>
        public void AnswerEnrollmentQuestion(string answerText, Question question)
        {
            if (answerText == null || enrollQuestionnaire == null || question == null)
            {
                throw new ArgumentNullException("answerText or enrollQuestionnaire or question");
            }
            if (CurrentQuestionNumber < 1 || CurrentQuestionNumber > enrollQuestionnaire.answerCount)
            {
                throw new ArgumentOutOfRangeException("CurrentQuestionNumber");
            }

            try
            {
                var answer = new Answer();
                answer.Value = answerText;
                answer.questionId = question.id;
                // After GetEnrollmentQuestion filters the texts, the first text is in the chosen
                // language, so the answer records that language.
                answer.langId = question.Text[0].langId;
                answer.isKeyRecoveryComponent = "false";
                answer.isCaseSensitive = question.isAnswerCaseSensitive;

                enrollAnswers.Answer[CurrentQuestionNumber - 1] = answer;

                // On the final answer the whole array is serialized and sent in one call.
                // IsAuthenticated then marks enrollment as done, and the token and questionnaire
                // are dropped.
                if (CurrentQuestionNumber == enrollQuestionnaire.answerCount)
                {
                    var serializer = new XmlSerializer(typeof(EnrollAnswers));
                    var stringWriter = new StringWriter();
                    serializer.Serialize(stringWriter, enrollAnswers);

                    enrollmentSvc.AnswerEnrollmentQuestionnaire(authToken, getClientVersion().ToXml(), stringWriter.ToString());

                    IsAuthenticated = true;
                    authToken = null;
                    enrollQuestionnaire = null;
                    enrollAnswers = null;
                    NumberOfQuestions = 0;
                    CurrentQuestionNumber = 0;
                }
                else
                {
                    CurrentQuestionNumber += 1;
                }
            }
            catch (Exception e)
            {
                throw new ServiceCommunicationException(enrollmentSvc.Url, e);
            }
        }

        /// <summary>
        /// Steps back one question. From question 3 it returns to 2 and clears Answer[2]. Answer[1]
        /// is overwritten when question 2 is answered again, and GetEnrollmentQuestion ignores it
        /// meanwhile because it checks only indexes below CurrentQuestionNumber - 1. It cannot go
        /// back from question 1.
        /// </summary>
        public void RollbackEnrollmentAnswer()
        {
            if (CurrentQuestionNumber <= 1 || CurrentQuestionNumber > enrollQuestionnaire.answerCount)
            {
                throw new ArgumentOutOfRangeException("CurrentQuestionNumber");
            }

            CurrentQuestionNumber -= 1;

            enrollAnswers.Answer[CurrentQuestionNumber] = null;
        }

        /// <summary>
        /// Returns 1 without any service call unless the capability is "policy". Otherwise it asks
        /// the status service and returns 1 or 0 from its reply.
        /// </summary>
        public int QueryUserConfiguration(string username, String domain)
        {
            //If capability == none ( forms authentication ), this method will never be called.
            //For capability == question, we wouldn't want to bother checking the user config through SS SOAP service, since it'll be polling at one more service which defeats the purpose
            if (Settings.PasswordManagerCapability != "policy")
            {
                return 1;
            }

            var baseURL = this.Settings.PasswordManagerEndpoint;

            if (username == null)
            {
                throw new ArgumentNullException("username");
            }
            if (baseURL == null)
            {
                throw new InvalidOperationException("baseURL");
            }

            var validatedBaseUrl = baseURL.EndsWith("/") ? baseURL : baseURL + "/";

            try
            {
                new Uri(validatedBaseUrl);
            }
            catch (UriFormatException e)
            {
                throw new ServiceCommunicationException(baseURL, e);
            }

            queryUserConfigurationSvc.Url = validatedBaseUrl + QueryUserConfigurationSvcEndPoint;

            try
            {
                var commandSuccessBool = queryUserConfigurationSvc.Query(this.getIdentityData(username, domain).ToXml());

                // A reply of 0 or 1 maps to 1. Any other value, such as 2, falls through and
                // returns 0.
                if (commandSuccessBool == 0 || commandSuccessBool == 1)
                {
                    return 1;
                }
            }
            catch (System.Web.Services.Protocols.SoapException e)
            {
                var passwordManagerException = SoapFaultConverter.convertToException(e.Message);
                if (passwordManagerException != null)
                {
                    if (passwordManagerException is TaskDeniedException || passwordManagerException is UserLockedOutException)
                    {
                        throw passwordManagerException;
                    }
                }
                throw new ServiceCommunicationException(queryUserConfigurationSvc.Url, e);
            }
            catch (Exception e)
            {
                throw new ServiceCommunicationException(queryUserConfigurationSvc.Url, e);
            }

            return 0;
        }

        /// <summary>
        /// Adds up each group's answerCount until the sum reaches the current question number. With
        /// groups of 2 and 3 answers, questions 1-2 map to index 0 and questions 3-5 map to index
        /// 1.
        /// </summary>
        private int getQuestionGroupIndex()
        {
            var index = 0;
            var currentAnswer = 0;

            foreach (var currentGroup in enrollQuestionnaire.QuestionGroup)
            {
                currentAnswer += currentGroup.answerCount;

                if (currentAnswer >= CurrentQuestionNumber)
                {
                    break;
                }

                index++;
            }

            return index;
        }

        private string getQuestionData()
        {
            // A fixed request body with forceReEnroll set to true.
            return "" + 
                "<?xml version=\"1.0\" encoding=\"utf-16\"?>" + 
                "<GetQuestionnaireData xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" " +
                    "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://www.obrotro.com/WSAuth_V1\" " + 
                    "forceReEnroll=\"true\"></GetQuestionnaireData>";
        }

        private ServiceVersionType getClientVersion()
        {
            // Every call identifies the client as "StoreFront".
            return new ServiceVersionType("StoreFront");
        }

        private IdentityDataType getIdentityData(string username, string domain)
        {
            return new IdentityDataType(username, domain);
        }

        /// <summary>
        /// ResetPassword asks for both key recovery and password reset, while the other tasks ask
        /// for one service each. A value not handled here leaves the service list null.
        /// </summary>
        private RequestedServicesType getRequestedServices(SelfServiceAccountManagementTask task)
        {
            ServiceType[] services = null;

            if (task == SelfServiceAccountManagementTask.None)
            {
                throw new InvalidOperationException("Task must be specified");
            }

            if (task == SelfServiceAccountManagementTask.UnlockAccount)
            {
                services = new[]
                {
                    ServiceType.UnlockingService
                };
            }
            else if (task == SelfServiceAccountManagementTask.ResetPassword)
            {
                services = new[]
                {
                    ServiceType.KeyRecoveryService,
                    ServiceType.PasswordResetService
                };
            }
            else if (task == SelfServiceAccountManagementTask.EnrollSecurityQuestions)
            {
                services = new[]
                {
                    ServiceType.EnrollmentService
                };
            }

            return new RequestedServicesType(services);
        }

        /// <summary>
        /// The answer carries the first text's langId and the version id from ValidateUser. It also
        /// requests key recovery data, which Answer stores when completion returns a string.
        /// </summary>
        private AnswerAuthQuestionType buildAnswerToQuestion(QuestionType question, string answer)
        {
            return new AnswerAuthQuestionType
            {
                Answer = new AnswerType
                {
                    langId = question.Text[0].langId,
                    questionId = question.id,
                    Value = answer
                },
                versionId = questionVersionId,
                requestUKRData = true,
                requestUKRDataSpecified = true
            };
        }
    }
}
