using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Properties;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor.TwilioSms
{
    /// <summary>
    /// This class implements a Two Factory Provider which sends SMS messages via services provided by Twilio.com
    /// </summary>
    public class TwilioSmsTwoFactorProvider: ITwoFactorProvider
    {
        /// <summary>
        /// One generator is shared by every provider instance, so all codes come from the same
        /// random sequence.
        /// </summary>
        protected static readonly RandomGenerator CodeGenerator = new RandomGenerator();

        /// <summary>
        /// The account name fills the {0} slot, so each request goes to the messages resource of
        /// the account whose credentials sign it.
        /// </summary>
        protected const string TargetUriFormat      = "https://api.twilio.com/2010-04-01/Accounts/{0}/Messages.json";
        protected const string AcceptJson           = "application/json";

        protected const string FromParamName        = "From";
        protected const string ToParamName          = "To";
        protected const string BodyParamaName       = "Body";
        /// <summary>
        /// Sent as "False" on every request, so the message is not forced to go out as MMS.
        /// </summary>
        protected const string MmsOnlyParamName     = "MmsOnly";
        protected const string FalseParamValue      = "False";
        /// <summary>
        /// Null until the first SMS succeeds; IssueChallenge treats a non-null value as meaning a
        /// code was already sent.
        /// </summary>
        protected string Issued { get; set; }

        protected DateTime IssuedAt { get; set; }

        protected string IssuedMessageId { get; set; }

        public TwoFactorSettings TwoFactorSettings { get; private set; }

        public string UserPhoneNumber { get; private set; }

        protected string LastFourDigits { get; set; }

        /// <summary>
        /// Set by every verification, even when it fails, and cleared by each IssueChallenge, so a
        /// failed entry lets the next challenge send a fresh code inside the wait time.
        /// </summary>
        protected bool ValidationAttempted { get; set; }

        protected TwilioCredentials Credential { get; set; }

        protected AuthenticationHeaderValue AuthenticationHeader { get; set; }

        /// <summary>
        /// Create a new TwilioSmsTwoFactorProvider
        /// </summary>
        /// <param name="twoFactorSettings">Two Factor settings</param>
        /// <param name="credential">Credentials for the Twilio web service</param>
        /// <param name="userInfo">User Information</param>
        /// <param name="phone">The phone number to send the SMS to.</param>
        public TwilioSmsTwoFactorProvider(TwoFactorSettings twoFactorSettings, TwilioCredentials credential, UserInfo userInfo, string phone)

        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            if (twoFactorSettings == null)
            {
                throw new ArgumentNullException("twoFactorSettings");
            }

            // A provider is never built for disabled settings, so the rest of the class can assume
            // two-factor is on.
            if (!twoFactorSettings.Enabled)
            {
                throw new ArgumentOutOfRangeException("twoFactorSettings");
            }

            if (credential == null)
            {
                throw new ArgumentNullException("credential");
            }

            TwoFactorSettings = twoFactorSettings;
            UserInfo = userInfo;
            Credential = credential;
            // The header is built once from the credential and reused for every request this
            // instance sends.
            AuthenticationHeader = CreateAuthenticationHeader(credential);
            UserPhoneNumber = phone;

            // A null phone is allowed here; IssueChallenge reports NoUserPhoneNumber for it.
            // Numbers of four characters or fewer leave LastFourDigits null, so the sent-text
            // messages show no digits.
            if (UserPhoneNumber != null && UserPhoneNumber.Length > 4)
            {
                LastFourDigits = UserPhoneNumber.Substring(UserPhoneNumber.Length - 4);
            }
        }

        /// <summary>
        /// Gets the <see cref="UserInfo"/> object
        /// </summary>
        public UserInfo UserInfo { get; private set; }

        /// <summary>
        /// User a user's second factor.
        /// </summary>
        /// <param name="suppliedSecondFactor">The user's second factor</param>
        /// <returns>True if the user's token is correct.</returns>
        public virtual bool VerifyUserSuppliedSecondFactor(string suppliedSecondFactor)
        {
            ValidationAttempted = true;

            // Ordinal comparison, so the entered code must match exactly, with no trimming. Before
            // any code is issued, every input fails.
            return !string.IsNullOrWhiteSpace(suppliedSecondFactor) && !string.IsNullOrWhiteSpace(Issued) && Issued.Equals(suppliedSecondFactor, StringComparison.Ordinal);
        }

        /// <summary>
        /// Issue a challenge to a user via SMS message.
        /// </summary>
        /// <param name="localiser">Used to localise text</param>
        /// <returns>FormsMessage representing a Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI.PlainText requirement</returns>
        public ChallengeResult IssueChallenge(ILocaliser localiser)
        {
            if (string.IsNullOrWhiteSpace(UserPhoneNumber))
            {
                return new ChallengeResult { ChallengeStatus = IssueChallengeStatus.NoUserPhoneNumber };
            }

            // Read the flag before clearing it so this call decides from the previous verification
            // attempt.
            bool isReissue = this.Issued != null;
            bool hasAttemptedValidation = ValidationAttempted;
            List<FormsMessage> messages = new List<FormsMessage>();
            ValidationAttempted = false;

            // If this is a re-issue and a validation has not been attempted then we will return the original message.
            if(isReissue && !hasAttemptedValidation && InNoReissuePeriod())
            {
                messages.Add(new FormsMessage { LocalisationKey = localiser == null ? "CloudForms:TwilioCodeSentTextFormat" : string.Format(localiser.GetString("CloudForms:TwilioCodeSentTextFormat"), LastFourDigits), MessageType = LabelType.plain });
                // TimeSpan.Seconds is only the seconds part, so a wait of 1 minute 30 seconds
                // shows as 30.
                messages.Add(new FormsMessage { LocalisationKey = localiser == null ? "CloudForms:TwilioCodeSentTextFormat" : string.Format(localiser.GetString("CloudForms:TwilioWaitForResendTextFormat"), TwoFactorSettings.ReissueWaitTime.Seconds), MessageType = LabelType.information });
                return new ChallengeResult
                {
                    ChallengeStatus = IssueChallengeStatus.Succeeded,
                    MessageId = IssuedMessageId,
                    ChallengeAssistiveText = localiser == null ? "CloudForms:TwilioAccessCodeAssistiveText" : localiser.GetString("CloudForms:TwilioAccessCodeAssistiveText"),
                    EndUserMessages = messages
                };
            }

            string code = NewCode();
            IssueChallengeStatus status;
            string messageId;
            this.SendSms(code, out status, out messageId);
            // On failure the issued code, message id and time are left as they were, so an earlier
            // code still verifies.
            if (status != IssueChallengeStatus.Succeeded)
            {
                return new ChallengeResult { ChallengeStatus = IssueChallengeStatus.SmsNotSent };
            }

            // State is updated only after the SMS is accepted, and IssuedAt restarts the
            // no-reissue window.
            this.Issued = code;
            this.IssuedMessageId = messageId;
            this.IssuedAt = SystemTime.Now;
            messages.Add(new FormsMessage { LocalisationKey = localiser == null ? "CloudForms:TwilioCodeSentTextFormat" : string.Format(localiser.GetString(isReissue ? "CloudForms:TwilioCodeResentTextFormat" : "CloudForms:TwilioCodeSentTextFormat"), LastFourDigits), MessageType = LabelType.plain });
            return new ChallengeResult
            {
                ChallengeStatus = IssueChallengeStatus.Succeeded,
                MessageId = IssuedMessageId,
                ChallengeAssistiveText = localiser == null ? "CloudForms:TwilioAccessCodeAssistiveText" : localiser.GetString("CloudForms:TwilioAccessCodeAssistiveText"),
                EndUserMessages = messages
            };

        }

        /// <summary>
        /// If in test mode and the messageId has been issued then the token for that message is returned else null.
        /// </summary>
        /// <param name="messageId">The SMS message id</param>
        /// <returns>Returns a string if are in test mode and the input parameter messageId equals the last messageId sent.  otherwise null</returns>
        public string GetIssuedChallenge(string messageId)
        {
            // Only in test mode, and only for the id of the latest message, is the code handed
            // back; an empty stored id never matches.
            return TwoFactorSettings.TestMode && (!string.IsNullOrWhiteSpace(IssuedMessageId) && IssuedMessageId.Equals(messageId, StringComparison.Ordinal)) ? this.Issued : null;
        }

        /// <summary>
        /// Is it still ok to issue a new code/message?
        /// </summary>
        /// <returns>True is still OK otherwise false</returns>
        protected bool InNoReissuePeriod()
        {
            // True while the wait time since the last send has not run out. Example: sent at
            // 10:00:00 with a 60-second wait gives true until 10:01:00.
            return this.IssuedAt + TwoFactorSettings.ReissueWaitTime > SystemTime.Now;
        }

        /// <summary>
        /// Encapsulates the details of issuing an Twilio REST API call.  Specifically sending an SMS message.
        /// </summary>
        /// <param name="to">The Phone number receive the SMS message</param>
        /// <param name="message">The message</param>
        /// <returns>Returns a class that represents the parts of JSON payload we are interested in at the moment. The class may have a null RestException member</returns>
        protected TwilioSmsMessage SendSmsMessage(string to, string message)
        {
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(AcceptJson));
            client.DefaultRequestHeaders.Authorization = AuthenticationHeader;

            HttpResponseMessage response = AsyncHelper.RunSync(() =>client.PostAsync(string.Format(TargetUriFormat, Credential.AccountName), new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>(FromParamName, Credential.PhoneNumber),
                new KeyValuePair<string, string>(ToParamName, to),
                new KeyValuePair<string, string>(BodyParamaName, message),
                new KeyValuePair<string, string>(MmsOnlyParamName, FalseParamValue)
            })));

            byte[] result = AsyncHelper.RunSync(() =>response.Content.ReadAsByteArrayAsync());

            // The messages endpoint answers 201 Created on success; any other status is read as an
            // error body and marked "failed" so SendSms takes the failure branch.
            if (response.StatusCode != HttpStatusCode.Created)
            {
                return new TwilioSmsMessage { RestException = TwilioRestException.FromJson(result), Status = "failed" };
            }

            return TwilioSmsMessage.FromJson(result);
        }
        /// <summary>
        /// Utility method for converting a TwilioCredentials instance to an AuthenticationHeaderValue
        /// </summary>
        /// <param name="credential">The TwilioCredential object to convert</param>
        /// <returns>Returns an AuthenticationHeaderValue instance</returns>
        protected static AuthenticationHeaderValue CreateAuthenticationHeader(TwilioCredentials credential)
        {
            // HTTP Basic authentication: "account:token" encoded as ASCII and then Base64.
            byte[] credsBytes = System.Text.Encoding.ASCII.GetBytes($"{credential.AccountName}:{credential.AuthToken}");
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(credsBytes));
        }

        /// <summary>
        /// Generates a new code.
        /// </summary>
        /// <returns>a six character string with leading zeros</returns>
        private static string NewCode()
        {
            // The upper bound is exclusive, so codes run from 000000 to 999998. "D6" pads with
            // zeros, so 42 becomes "000042".
            return CodeGenerator.Next(0, 999999).ToString("D6");
        }

        /// <summary>
        /// Generates and sends the SMS message
        /// </summary>
        /// <param name="code">The code to be included in the message</param>
        /// <param name="status">Receives an IssueChallengeStatus instance</param>
        /// <param name="messageId">Receives a string representing that Id of the message sent or null.</param>
        protected virtual void SendSms(string code, out IssueChallengeStatus status, out string messageId)
        {
            messageId = null;
            TwilioSmsMessage message = this.SendSmsMessage(this.UserPhoneNumber, string.Format(Resources.AccessCodeFormat, code));
            // Status comes from the response JSON; anything other than "failed" counts as sent.
            if (message.Status.Equals("failed", StringComparison.OrdinalIgnoreCase))
            {
                status = IssueChallengeStatus.SmsNotSent;
                if (CloudFormsTracer.Tracer.TraceError && message.RestException != null)
                {
                    CloudFormsTracer.Tracer.WriteError($"[SendSms] Failed, code: {message.RestException.Code} message: {message.RestException.Message} more information: {message.RestException.MoreInfo} status: {message.RestException.Status}");
                }
                return;
            }

            status = IssueChallengeStatus.Succeeded;
            messageId = message.Sid;
        }
    }
}
