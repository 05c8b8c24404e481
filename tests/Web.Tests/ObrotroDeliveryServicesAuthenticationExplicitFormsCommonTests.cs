using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Startup;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Xunit;

namespace Web.Tests.ExplicitFormsCommon
{
    /// <summary>
    /// Part 290: the explicit sign-on form (and the expired-password change it hands on to) rendered from the shipped
    /// templates over the explicit logic, and the startup module's conversation factories.
    /// </summary>
    public class ExplicitFormsCommonTests
    {
        private static readonly FormsTemplateEngine Templates =
            FormsTemplateEngine.CreateTemplateEngine(null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates"));

        private static readonly CultureInfo[] Cultures = { CultureInfo.InvariantCulture };

        private sealed class Logic : IExplicit
        {
            public readonly List<string> Calls = new List<string>();
            public AuthenticationStatus Next = AuthenticationStatus.Success;

            public ExplicitSettings Settings { get; } = new ExplicitSettings { HideDomainField = true, Domains = new List<string>() };
            public AuthenticationSettings AuthenticationSettings => null;
            public string ExpiredUser => @"EXAMPLE\alice";
            public bool AuthenticatorSupportsAccountManagement => false;
            public AccountManagementPolicy AccountManagementPolicy => null;
            public ChangePasswordPolicy ChangePasswordPolicy => null;

            public AuthenticationResult Authenticate(string userName, string domain, string password)
            {
                Calls.Add("auth:" + userName + ":" + password);
                return new AuthenticationResult { AuthenticationStatus = Next, UserInfo = UserInfo.Parse(userName, domain, null, password) };
            }

            public ChangePasswordResult ChangeExpiredPassword(string oldPassword, string newPassword)
            {
                Calls.Add("change:" + oldPassword + ">" + newPassword);
                Next = AuthenticationStatus.Success;
                return new ChangePasswordResult { UserInfo = UserInfo.Parse(ExpiredUser, null, null, newPassword) };
            }

            public void ClearState() { }
            public bool PasswordMeetsComplexity(string password) { throw new NotSupportedException(); }
            public UnlockAccountResult UnlockAccount(UserInfo userInfo) { throw new NotSupportedException(); }
            public void PerformDomainRestriction(UserInfo userInfo) { throw new NotSupportedException(); }
            public ChangePasswordResult ChangePassword(IClaimsPrincipal principal, string oldPassword, string newPassword) { throw new NotSupportedException(); }
            public ChangePasswordResult ChangePasswordForUser(UserInfo userInfo, string oldPassword, string newPassword) { throw new NotSupportedException(); }
            public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword) { throw new NotSupportedException(); }
        }

        private static NameValueCollection Post(params string[] pairs)
        {
            var data = new NameValueCollection();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                data[pairs[i]] = pairs[i + 1];
            }
            return data;
        }

        private static string[] Ids(IForm form)
        {
            XmlDocument xml = form.GetNextForm().Form;
            return xml.SelectNodes("//*[local-name()='Credential']/*[local-name()='ID']").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        private static string Errors(XmlDocument xml)
        {
            return string.Join("|", xml.SelectNodes("//*[local-name()='Label'][*[local-name()='Type']='error']/*[local-name()='Text']")
                .Cast<XmlNode>().Select(n => n.InnerText));
        }

        [Fact]
        public void StartupModuleRegistersTheChangePasswordAndAccountManagementConversationFactories()
        {
            FreshWindsorLocator.Initialize();
            new StartupModule().RegisterComponents();

            Assert.IsType<ElectivePasswordChangeConversationFactory>(
                ServiceLocation.GetInstance<IFormsConversationFactory>(StartupModule.ChangePasswordConversationFactoryName));
            Assert.IsType<SelfServiceAccountManagementConversationFactory>(
                ServiceLocation.GetInstance<IFormsConversationFactory>(StartupModule.AccountManagementConversationFactoryName));
        }

        [Fact]
        public void SignOnFormShowsAFailedSignOnOnTheFormAndCompletesOnSuccess()
        {
            var logic = new Logic { Next = AuthenticationStatus.Failed };
            var form = new UsernamePasswordForm(Templates, Cultures, logic, "/post", "/cancel");
            Assert.Equal(new[] { "username", "password", "saveCredentials", "loginBtn" }, Ids(form));

            Assert.Equal(FormResult.Pending, form.ProcessFormResponse(null, Post("loginBtn", "Log On", "username", @"EXAMPLE\alice", "password", "bad")));
            Assert.Equal(ExplicitCoreMessages.ResourceBundle + "Failed", Errors(form.GetNextForm().Form));

            logic.Next = AuthenticationStatus.Success;
            Assert.Equal(FormResult.Success, form.ProcessFormResponse(null, Post("loginBtn", "Log On", "username", @"EXAMPLE\alice", "password", "good")));
            Assert.Equal(AuthenticationStatus.Success, form.AuthenticationResult.AuthenticationStatus);
            Assert.Equal(new[] { @"auth:EXAMPLE\alice:bad", @"auth:EXAMPLE\alice:good" }, logic.Calls);
        }

        [Fact]
        public void ExpiredPasswordIsChangedConfirmedAndSignedOnWithTheNewOne()
        {
            var logic = new Logic { Next = AuthenticationStatus.FailedChangeExpiredSecret };
            var form = new UsernamePasswordForm(Templates, Cultures, logic, "/post", "/cancel");
            form.GetNextForm();
            Assert.Equal(FormResult.Pending, form.ProcessFormResponse(null, Post("loginBtn", "Log On", "username", @"EXAMPLE\alice", "password", "old")));
            Assert.Equal(new[] { "user", "oldPassword", "newPassword", "confirmPassword", "changePasswordBtn" }, Ids(form));

            Assert.Equal(FormResult.Pending, form.ProcessFormResponse(null, Post("changePasswordBtn", "Change", "oldPassword", "old", "newPassword", "new1", "confirmPassword", "new2")));
            Assert.Equal(ExplicitFormsMessages.ChangePasswordMismatchErrorTextKey, Errors(form.GetNextForm().Form));

            Assert.Equal(FormResult.Pending, form.ProcessFormResponse(null, Post("changePasswordBtn", "Change", "oldPassword", "old", "newPassword", "new1", "confirmPassword", "new1")));
            Assert.Equal(new[] { "changePasswordConfirmBtn" }, Ids(form));
            Assert.Equal(FormResult.Success, form.ProcessFormResponse(null, Post("changePasswordConfirmBtn", "OK")));

            Assert.Equal(AuthenticationStatus.Success, form.AuthenticationResult.AuthenticationStatus);
            Assert.Equal(new[] { @"auth:EXAMPLE\alice:old", "change:old>new1", @"auth:EXAMPLE\alice:new1" }, logic.Calls);
        }
    }
}
