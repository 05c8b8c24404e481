using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations
{
    /// <summary>
    /// This is the base class for all Form Conversations:
    ///  It conatins the core requirements for a Form Conversation including the state stored in the session level and passing state from one Form to another
    /// </summary>
    public partial class FormsConversationBase : IFormsConversation, IAuthenticationResultHolder
    {
        #region Default Types

        /// <summary>
        /// Default Credential Type strings
        /// </summary>
        public static readonly string[] DefaultCredentialTypes = {
            "none", "username", "domain", "password",
            "newpassword", "passcode", "savecredentials", "textcredential", 
            "x509"
        };

        /// <summary>
        /// Default Label Type Strings
        /// </summary>
        public static readonly string[] DefaultLabelTypes = { "none", "plain", "heading", "information", 
                                                                "warning", "error", "confirmation" };
    
        #endregion

        #region Properties and constructors

        /// <summary>
        /// The Client Storage Header Name
        /// </summary>
        public const string ClientStorageHeaderName = "X-Obrotro-AM-Storage";

        /// <summary>
        /// The client addresss Header Name
        /// </summary>
        public const string ClientAddressHeaderName = "X-Obrotro-ClientAddress";

        /// <summary>
        /// Header defining the client capabilities for Credential Types
        /// </summary>
        public const string CredentialTypeHeaderName = "X-Obrotro-AM-CredentialTypes";

        /// <summary>
        /// Header defining the client capabilities for Label Types
        /// </summary>
        public const string LabelTypeHeaderName = "X-Obrotro-AM-LabelTypes";

        /// <summary>
        /// The forms template that the authenicate service is using
        /// </summary>
        protected FormsTemplateEngine TemplateEngine { get; private set; }

        /// <summary>
        /// The current form state
        /// </summary>
        protected IForm CurrentForm { get; set; }

        /// <summary>
        /// The required Cultures supported by the client
        /// </summary>
        protected readonly IEnumerable<CultureInfo> Cultures;

        /// <summary>
        /// The Credential Types required by this conversation
        /// </summary>
        private readonly List<string> CredentialTypes;

        /// <summary>
        /// The Label Types required by this conversation
        /// </summary>
        private readonly List<string> LabelTypes;

        /// <summary>
        /// The constructor for the FormsConversationBase class
        /// </summary>
        /// <param name="templateEngine">The forms template that the authenicate service is using</param>
        /// <param name="requiredCredentialTypes">The list of Credential Types that the forms protocol client must support</param>
        /// <param name="requiredLabelTypes">The list of Label Types that the forms protocol client must support</param>
        /// <param name="cultures">The collection of Cultures that forms protocol client supports</param>
        protected FormsConversationBase(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IEnumerable<string> requiredCredentialTypes = null, IEnumerable<string> requiredLabelTypes = null)
        {
            if (templateEngine == null) { throw new ArgumentNullException("templateEngine"); }

            // Give default types if the passed in types are null
            CredentialTypes = requiredCredentialTypes == null ? DefaultCredentialTypes.ToList() : this.ToTrimmedDistinctList(requiredCredentialTypes);
            LabelTypes = requiredLabelTypes == null ? DefaultLabelTypes.ToList() : this.ToTrimmedDistinctList(requiredLabelTypes);

            Cultures = cultures;
            TemplateEngine = templateEngine;
        }

        #endregion

        #region IFormsConversation Members

        /// <summary>
        /// Start the Forms conversation
        /// </summary>
        /// <param name="postbackUrl">The url the response from the client should be sent to</param>
        /// <param name="cancelUrl">The url the cancel response from the client should be sent to</param>
        /// <param name="httpContext">The context of the web request for this conversation</param>
        /// <returns>Returns a specific FormResult enum telling what happened</returns>
        public virtual FormResult Start(string postbackUrl, string cancelUrl, HttpContextBase httpContext)
        {
            if (string.IsNullOrEmpty(postbackUrl)) { throw new ArgumentNullException("postbackUrl"); }
            if (string.IsNullOrEmpty(cancelUrl)) { throw new ArgumentNullException("cancelUrl"); }

            Endpoint = postbackUrl;
            CancelEndpoint = cancelUrl;

            if (VerifyCredentialTypes(httpContext) == FormResult.CurrentFormFailed || VerifyLabelTypes(httpContext) == FormResult.CurrentFormFailed)
            {
                CurrentForm = FailedRequirementsForm();
                return FormResult.FormRendered;
            }

            try
            {
                CurrentForm = GetInitialForm();
            }
            catch (Exception ex)
            {
                FormsProtocolLogger.LogErrorCreatingForm(ex);
                CurrentForm = FailedToCreateForm();
            }

            return FormResult.FormRendered;
        }
        
        /// <summary>
        /// Gets the Credential Types that the client must support to participate in this conversation
        /// </summary>
        public IEnumerable<string> RequiredCredentialTypes { get { return CredentialTypes; } }

        /// <summary>
        /// Gets the Label Types that the client must support to participate in this conversation
        /// </summary>
        public IEnumerable<string> RequiredLabelTypes { get { return LabelTypes; } }

        /// <summary>
        /// Gets the URL to provide to the client which it will post the login form to.
        /// </summary>
        public string Endpoint { protected set; get; }

        /// <summary>
        /// Gets the url the Cancel Response is posted to
        /// </summary>
        public string CancelEndpoint { protected set; get; }

        /// <summary>
        /// Gets a form that reports that the client doesn't satisfy the requirements to participate in this conversation
        /// </summary>
        /// <returns>A form object with content telling the user the client doesn't meet requirements.</returns>
        protected virtual IForm FailedRequirementsForm()
        {
            return new FailureMessageForm(TemplateEngine, Cultures,
                new[] { new FormsMessage {
                            MessageType = LabelType.error,
                            LocalisationKey = FormsProtocolMessages.ClientDoesNotMeetMinimumRequirementsKey }
                }, Endpoint, CancelEndpoint
            );
        }

        /// <summary>
        /// Gets a form that tells the user the forms protocol plugin experienced problems trying to create a form
        /// </summary>
        /// <returns>Returns a form to the user indicating the conversation has become botched due to errors encountered in construction</returns>
        protected virtual IForm FailedToCreateForm()
        {
            return new FailureMessageForm(TemplateEngine, Cultures,
                new[] { new FormsMessage {
                            MessageType = LabelType.error,
                            LocalisationKey = FormsProtocolMessages.FailureToCreateformKey }
                }, Endpoint, CancelEndpoint
            );
        }

        #endregion Interface implementations

        #region Shared utility functions

        #region Header Get and Set

        /// <summary>
        /// Gets the client storage from request header.
        /// </summary>
        /// <param name="httpContext">The current request.</param>
        /// <returns>The value of the header.</returns>
        public static string GetClientStorage(HttpContextBase httpContext)
        {
            if (httpContext == null) { throw new ArgumentNullException("httpContext"); }
            return httpContext.Request.Headers[ClientStorageHeaderName];
        }

        /// <summary>
        /// Sets the client storage response header
        /// </summary>
        /// <param name="httpContext">The response http context.</param>
        /// <param name="value">The value of the header</param>
        public static void SetClientStorage(HttpContextBase httpContext, string value)
        {
            if (httpContext == null) { throw new ArgumentNullException("httpContext"); }
            httpContext.Response.Headers[ClientStorageHeaderName] = string.IsNullOrEmpty(value) ? string.Empty : value;
        }

        /// <summary>
        /// Gets the client IP Address from request header.
        /// </summary>
        /// <param name="httpContext">The current request.</param>
        /// <returns>The value of the header.</returns>
        public static IPAddress GetClientAddress(HttpContextBase httpContext)
        {
            if (httpContext == null) { throw new ArgumentNullException("httpContext"); }
            var requestHeadersClientAddress = httpContext.Request.Headers[ClientAddressHeaderName];
            return ParseIPAddress(!string.IsNullOrEmpty(requestHeadersClientAddress) ? requestHeadersClientAddress : httpContext.Request.GetClientAddress());
        }

        #endregion

        #region Protected Utility Functions

        
        /// <summary>
        /// Parse an IP Address from a string.
        /// </summary>
        /// <param name="ipAddressString">The string containing the IP Address.</param>
        /// <returns>Returns the parsed IP Address, or null if the string is empty or invalid.</returns>
        private static IPAddress ParseIPAddress(string ipAddressString)
        {
            if (string.IsNullOrEmpty(ipAddressString)) { TraceHelper.Tracer.WriteError("[FormsConversationBase] Null or empty string passed to ParseIPAddress"); return null; }
            IPAddress iPAddress;

            if (IPAddress.TryParse(ipAddressString, out iPAddress))
            {
                return iPAddress;
            }
            TraceHelper.Tracer.WriteError("[FormsConversationBase] The string: {0} passed to ParseIPAddress was invalid", ipAddressString);
            return null;
        }

        /// <summary>
        /// Takes a collection of strings and trims leading and trailing whitespace from each string and removes duplicates
        /// </summary>
        /// <param name="values">The collection of strings to trim and remove duplicates</param>
        /// <returns>A list of trimmed strings without duplicates</returns>
        protected List<string> ToTrimmedDistinctList(IEnumerable<string> values)
        {
            if (values == null) { return new List<string>(); }
            return values.Select(value => value.Trim()).Distinct().ToList();
        }
    
        /// <summary>
        /// Verify that the client supports the required Credential types
        /// </summary>
        /// <param name="httpContext">The http context for the client request</param>
        /// <returns>Returns success if all required Credential Types are supported by the client</returns>
        protected FormResult VerifyCredentialTypes(HttpContextBase httpContext)
        {
            if (httpContext == null) { throw new ArgumentNullException("httpContext"); }
            List<string> clientCredentialTypes = httpContext.Request.Headers.AllKeys.Contains(CredentialTypeHeaderName, StringComparer.OrdinalIgnoreCase) ? this.ToTrimmedDistinctList(httpContext.Request.Headers[CredentialTypeHeaderName].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) : DefaultCredentialTypes.ToList();
            if (RequiredCredentialTypes.Intersect(clientCredentialTypes).Count() == RequiredCredentialTypes.Count())
            {
                return FormResult.NextFormCreated;
            }
            FormsProtocolLogger.LogFailedCredentialTypeVerification(RequiredCredentialTypes, clientCredentialTypes);
            return FormResult.CurrentFormFailed;
        }

        /// <summary>
        /// Verify whether the client supports the required message labels
        /// </summary>
        /// <param name="httpContext">The http context for the client request</param>
        /// <returns>Returns success if all required Label Types are supported by the client</returns>
        protected FormResult VerifyLabelTypes(HttpContextBase httpContext)
        {
            if (httpContext == null) { throw new ArgumentNullException("httpContext"); }
            List<string> clientLabelTypes = httpContext.Request.Headers.AllKeys.Contains(LabelTypeHeaderName, StringComparer.OrdinalIgnoreCase) ? this.ToTrimmedDistinctList(httpContext.Request.Headers[LabelTypeHeaderName].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) : DefaultLabelTypes.ToList();
            if (RequiredLabelTypes.Intersect(clientLabelTypes).Count() == RequiredLabelTypes.Count())
            {
                return FormResult.NextFormCreated;
            }
            FormsProtocolLogger.LogFailedLabelTypeVerification(RequiredLabelTypes, clientLabelTypes);
            return FormResult.CurrentFormFailed;
        }

        #endregion
        #region IAuthenticationResultHolder Members

        public virtual AuthenticationResult AuthenticationResult
        {
            get;
            protected set;
        }

        #endregion

        #endregion
    }
}
