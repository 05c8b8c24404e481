using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Security.Authentication;

using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms
{
    /// <summary>
    /// Turns a task name into its form conversation. One password manager client is created per
    /// instance and shared by every form it creates, so setting Task here changes the task for that
    /// shared client.
    /// </summary>
    public class SelfServiceAccountManager : SelfServiceAccountManagerBase 
    {
        public IPasswordManager PasswordManager { get; private set; }

        /// <summary>
        /// Construct a new self-service account manager setting based on self-service account management conversation factory.
        /// </summary>
        /// <param name="templateEngine">The parent form template engine.</param>
        /// <param name="cultures">Culture used to construct the form.</param>
        /// <param name="explicitBL">Explicit business logic.</param>
        /// <param name="passwordManagerFactory">Factory that can create a password manager client.</param> 
        public SelfServiceAccountManager(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IExplicit explicitBL,
            IPasswordManagerFactory passwordManagerFactory)
            : base(templateEngine, cultures, explicitBL)
        {
            if (passwordManagerFactory == null)
            {
                throw new ArgumentNullException("passwordManagerFactory");
            }
            // The client is created once, here. Task changes in CreateForm affect any earlier form
            // still using this manager.
            PasswordManager = passwordManagerFactory.Create();
        }

        /// <summary>
        /// Creates a new form for the 'reset password' task.
        ///
        /// Once the reset password task is complete the 'selectTask' form is returned.
        /// Throws an exception if the task is not one of resetPassword, unlockAccount, and enrollment.
        /// </summary>
        /// <param name="task">The task that the user has selected</param>
        /// <param name="userInfo">User information</param>
        /// <param name="postbackUrl">Url embedded in the form for posting form data</param>
        /// <param name="cancelUrl">Url embedded in the form for cancelling the password self-service operation</param>
        /// <returns>The next form to present to the user, the end of the form conversation if null.</returns>
        public override IForm CreateForm(string task, UserInfo userInfo, string postbackUrl, string cancelUrl)
        {
            // A null or blank task ends the conversation with no form.
            if (string.IsNullOrWhiteSpace(task))
            {
                return null;
            }

            // Task names are matched ordinally and case-sensitively, so "ResetPassword" is not
            // recognised and returns null.
            if ("selectTask".Equals(task, StringComparison.Ordinal))
            {
                CurrentTask = task;

                // Returns the task selection form, passing "unlockAccount" as a fixed value. The
                // selection form leaves the manager's Task unchanged.
                return new SsprTaskSelectionForm(FormsTemplateEngine, Cultures, postbackUrl, cancelUrl, "unlockAccount");
            }

            if ("resetPassword".Equals(task, StringComparison.Ordinal))
            {
                CurrentTask = task;
                // Task is set before the form is built, because the form's constructor checks the
                // task to decide whether a user is needed and which heading to use.
                PasswordManager.Task = SelfServiceAccountManagementTask.ResetPassword;

                return new SelfServiceAccountManagementForm(userInfo, FormsTemplateEngine, Cultures, PasswordManager, Explicit, postbackUrl, cancelUrl);
            }

            if ("unlockAccount".Equals(task, StringComparison.Ordinal))
            {
                CurrentTask = task;
                PasswordManager.Task = SelfServiceAccountManagementTask.UnlockAccount;

                return new SelfServiceAccountManagementForm(userInfo, FormsTemplateEngine, Cultures, PasswordManager, Explicit, postbackUrl, cancelUrl);
            }

            if ("enrollment".Equals(task, StringComparison.Ordinal))
            {
                CurrentTask = task;
                PasswordManager.Task = SelfServiceAccountManagementTask.EnrollSecurityQuestions;

                return new SelfServiceAccountManagementForm(userInfo, FormsTemplateEngine, Cultures, PasswordManager, Explicit, postbackUrl, cancelUrl);
            }

            return null;
        }

        /// <summary>
        /// Queries the Password Manager service for user self-service configuration related to a given username and domain.
        /// </summary>
        /// <param name="username">The username to use for the query</param>
        /// <param name="domain">The domain to use for the query</param>
        public override int QueryUserConfiguration(string username, string domain)
        {
            return PasswordManager.QueryUserConfiguration(username, domain);
        }
    }
}
