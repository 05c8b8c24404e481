/*
 * Bridges the authentication-manager section of the configuration file and the AuthManager model
 * type. The element keeps seven string attributes, including a login form timeout that is stored
 * as text and becomes an integer only when Get builds the model. Set fills the element from a
 * model after checking its type. Get creates a fresh model from whatever the element currently
 * holds, so a caller edits the model and then writes it back with Set.
 */
using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using System.Globalization;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Client
{
    public class AuthManager : ConfigurationElement , IConfigManagement
    {
        private const string GetUserNameUrlAttribute = "getUsernameURL";
        private const string LogoffUrlAttribute = "logoffURL";
        private const string ChangeCredentialsUrlAttribute = "changeCredentialsURL";
        private const string LoginFormTimeoutAttribute = "loginFormTimeout";
        private const string WebviewReturnUrlAttribute = "webviewReturnURL";
        private const string WebviewResumeUrlAttribute = "webviewResumeURL";
        private const string AllowSelfServiceAccountManagementUrlAttribute = "allowSelfServiceAccountManagementURL";

        [ConfigurationProperty(GetUserNameUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string GetUserNameUrl
        {
            get { return (string)this[GetUserNameUrlAttribute]; }
            set { this[GetUserNameUrlAttribute] = value; }
        }

        [ConfigurationProperty(LogoffUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string LogoffUrl
        {
            get { return (string)this[LogoffUrlAttribute]; }
            set { this[LogoffUrlAttribute] = value; }
        }

        [ConfigurationProperty(ChangeCredentialsUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string ChangeCredentialsUrl
        {
            get { return (string)this[ChangeCredentialsUrlAttribute]; }
            set { this[ChangeCredentialsUrlAttribute] = value; }
        }

        /// <summary>
        /// The timeout is kept as a string with default "5" because this attribute is handled as
        /// text. Get parses it with Convert.ToInt32, which throws FormatException for non-numeric
        /// text such as an empty string.
        /// </summary>
        [ConfigurationProperty(LoginFormTimeoutAttribute, IsRequired = true, IsKey = false, DefaultValue = "5")]
        public string LoginFormTimeout
        {
            get { return (string)this[LoginFormTimeoutAttribute]; }
            set { this[LoginFormTimeoutAttribute] = value; }
        }

        [ConfigurationProperty(WebviewReturnUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string WebviewReturnUrl
        {
            get { return (string)this[WebviewReturnUrlAttribute]; }
            set { this[WebviewReturnUrlAttribute] = value; }
        }

        [ConfigurationProperty(WebviewResumeUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string WebviewResumeUrl
        {
            get { return (string)this[WebviewResumeUrlAttribute]; }
            set { this[WebviewResumeUrlAttribute] = value; }
        }

        [ConfigurationProperty(AllowSelfServiceAccountManagementUrlAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string AllowSelfServiceAccountManagementUrl
        {
            get { return (string)this[AllowSelfServiceAccountManagementUrlAttribute]; }
            set { this[AllowSelfServiceAccountManagementUrlAttribute] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");
            // The model type has the same name as this class, so it is spelled out in full;
            // otherwise the name would resolve to the element type itself.
            var authManager = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.AuthManager;
            if (authManager == null) throw new NullReferenceException("AuthManager");
            this.GetUserNameUrl = authManager.GetUserNameUrl;
            this.ChangeCredentialsUrl = authManager.ChangeCredentialsUrl;
            this.LogoffUrl = authManager.LogoffUrl;
            // The integer is written with the invariant culture, so 5 becomes "5" and parses back
            // the same way in Get.
            this.LoginFormTimeout = authManager.LoginFormTimeout.ToString(CultureInfo.InvariantCulture);
            this.WebviewReturnUrl = authManager.WebviewReturnUrl;
        }

        /// <summary>
        /// Builds a new model on each call, so changes to the returned object do not reach this
        /// element until it is passed back through Set.
        /// </summary>
        public IConfigObject Get()
        {
            Obrotro.StoreFront.Model.ReceiverForWeb.AuthManager am = new Obrotro.StoreFront.Model.ReceiverForWeb.AuthManager()
                {
                    ChangeCredentialsUrl = ChangeCredentialsUrl,
                    GetUserNameUrl = GetUserNameUrl,
                    LoginFormTimeout = Convert.ToInt32(LoginFormTimeout),
                    LogoffUrl = LogoffUrl,
                    WebviewReturnUrl = WebviewReturnUrl,
                    WebviewResumeUrl = WebviewResumeUrl,
                    AllowSelfServiceAccountManagementUrl = AllowSelfServiceAccountManagementUrl
                };

            return am;
        }
    }
}
