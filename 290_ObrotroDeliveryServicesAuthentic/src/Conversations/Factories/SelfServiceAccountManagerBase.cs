using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Forms;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using static Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Label;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories
{
    /// <summary zh-CN="SelfServiceAccountManagerBase类。 抽象类，它提供了用于创建和管理用于自助服务账户管理的ISelfServiceAccountManager实例的方法和属性。" en-US="SelfServiceAccountManagerBase class. Abstract class that provides methods and properties for creating and managing ISelfServiceAccountManager instances used for self-service account management.">
    /// SelfServiceAccountManagerBase class.
    /// Abstract class that provides methods and properties for creating and 
    /// managing ISelfServiceAccountManager instances used for self-service account management.
    /// </summary>
    public abstract class SelfServiceAccountManagerBase
    {
        #region Constructors and destructor

        #region SelfServiceAccountManagerBase

        /// <summary zh-CN="使用所提供的输入初始化SelfServiceAccountManagerBase类的新实例。" en-US="Initializes a new instance of the SelfServiceAccountManagerBase class with the supplied inputs.">
        /// Initializes a new instance of the <see cref="SelfServiceAccountManagerBase"/> class
        /// with the supplied inputs.
        /// </summary>
        /// <param zh-CN="模板引擎" en-US="templateEngine">A template engine for creating the sequence of forms required to support account self-service management.</param>
        /// <param zh-CN="文化" en-US="cultures">The user's preferred cultures.</param>
        /// <param zh-CN="显式bl" en-US="explicitBL">The explicit BL object to use to perform account self-service management actions.</param>
        /// <exception cref="ArgumentNullException">A ArgumentNullException if the templateEngine, cultures or explicitBL is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">A ArgumentOutOfRangeException if the Settings or AccountManagementPolicy 
        /// property of the ExplicitBL instance is null.</exception>
        protected SelfServiceAccountManagerBase(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IExplicit explicitBL)
        {
            if (templateEngine == null)
            {
                throw new ArgumentNullException("templateEngine");
            }

            if (cultures == null)
            {
                throw new ArgumentNullException("cultures");
            }

            if (explicitBL == null)
            {
                throw new ArgumentNullException("explicitBL");
            }

            if (explicitBL.Settings == null || explicitBL.Settings.AccountManagementPolicy == null)
            {
                throw new ArgumentOutOfRangeException("explicitBL");
            }

            this.FormsTemplateEngine = templateEngine;
            this.Cultures = cultures;
            this.Explicit = explicitBL;
            this.CurrentTask = null;
        }

        #endregion SelfServiceAccountManagerBase
        #endregion Constructors

        #region Private properties

        /// <summary>
        /// A shortcut to the forms protocol diagnostics tracer.
        /// </summary>
        private static Obrotro.DeliveryServices.Diagnostics.Tracer FormsProtocolTracer
        {
            get
            {
                return TraceHelper.Tracer;
            }
        }
        #endregion Private properties

        #region Public properties and methods

        /// <summary>
        /// An array of the CredentialType strings that this forms protocol provider requires to 
        /// perform a self-service account management task.
        /// </summary>
        public static readonly string[] CredentialTypes = new[] { CredentialType.None, CredentialType.Text };

        /// <summary>
        /// An array of a ll of the label types that this forms protocol provider requires 
        /// to perform a self-service account management task.
        /// </summary>
        public static readonly string[] LabelTypes = new[] { "none", "plain", "heading", "information", "warning", "error", "confirmation" };

        #region FormsTemplateEngine
        /// <summary>
        /// Gets the forms template engine.
        /// </summary>
        public FormsTemplateEngine FormsTemplateEngine
        {
            get;
            private set;
        }
        #endregion FormsTemplateEngine

        #region Cultures
        /// <summary>
        /// Gets the list of cultures.
        /// </summary>
        public IEnumerable<CultureInfo> Cultures
        {
            get;
            private set;
        }
        #endregion Cultures

        #region Explicit
        /// <summary>
        /// Gets the explicit business object instance.
        /// </summary>
        public IExplicit Explicit
        {
            get;
            private set;
        }
        #endregion Explicit

        #region CurrentTask
        /// <summary>
        /// Gets or sets the current task being performed.
        /// </summary>
        public string CurrentTask
        {
            get;
            set;
        }
        #endregion CurrentTask

        #region InitialUser
        /// <summary>
        /// Gets the initial user supplied for GetFirstForm.
        /// </summary>
        public UserInfo InitialUser
        {
            get;
            protected set;
        }
        #endregion InitialUser

        #region GetFirstForm
        /// <summary>
        /// Gets the first form to display in the sequence of forms required to 
        /// perform a self-service account management task.
        /// </summary>
        /// <param name="userInfo">The initial value to apply to the forms for the login name or username, if available. Can be null.</param>
        /// <param name="postbackUrl">The postback URL of the container hosting the account management forms.</param>
        /// <param name="cancelUrl">The cancellation URL of the container hosting the account management forms.</param>
        /// <returns>The first self-service account management form, or null if there are no possible account management tasks that could be performed.</returns>
        /// <exception cref="ArgumentNullException">A ArgumentNullException if the postbackUrl or cancelUrl is empty.</exception>
        public virtual IForm GetFirstForm(UserInfo userInfo, string postbackUrl, string cancelUrl)
        {
            if (string.IsNullOrWhiteSpace(postbackUrl))
            {
                throw new ArgumentNullException("postbackUrl");
            }

            if (string.IsNullOrWhiteSpace(cancelUrl))
            {
                throw new ArgumentNullException("cancelUrl");
            }

            // Unless enrollment has been preset, the task is chosen from the account management policy.
            if (this.CurrentTask != "enrollment")
            {
                this.CurrentTask = null;

                // If both features are allowed, then display a form so that the user may select a task.
                if (this.Explicit.Settings.AccountManagementPolicy.ResetPasswordAllowed && this.Explicit.Settings.AccountManagementPolicy.UnlockAccountAllowed)
                {
                    this.CurrentTask = "selectTask";
                }

                // Just one? Start that one.
                else if (this.Explicit.Settings.AccountManagementPolicy.ResetPasswordAllowed)
                {
                    this.CurrentTask = "resetPassword";
                }
                else if (this.Explicit.Settings.AccountManagementPolicy.UnlockAccountAllowed)
                {
                    this.CurrentTask = "unlockAccount";
                }
            }
            
            this.InitialUser = userInfo;

            return this.CurrentTask == null
                       ? null
                       : this.CreateForm(this.CurrentTask, this.InitialUser, postbackUrl, cancelUrl);
        }
        #endregion GetFirstForm

        #region GetNextForm
        /// <summary>
        /// Gets the next form to show, depending on the prior form.  If no more processing needs to performed by account self-service devices,
        /// returns null.
        /// </summary>
        /// <param name="currentForm">The prior self-service-management form.</param>
        /// <param name="postbackUrl">The postback URL of the container hosting the account management forms.</param>
        /// <param name="cancelUrl">The cancellation URL of the container hosting the account management forms.</param>
        /// <returns>The next self-service account management form, or null if the logic to control the sequence of forms has determined no further processing is needed.</returns>
        /// <exception cref="ArgumentNullException">A ArgumentNullException if the currentForm is null.</exception>
        public virtual IForm GetNextForm(IForm currentForm, string postbackUrl, string cancelUrl)
        {
            if (currentForm == null)
            {
                throw new ArgumentNullException("currentForm");
            }

            // Current task selection form?
            if ("selectTask".Equals(this.CurrentTask, StringComparison.Ordinal))
            {
                var form = currentForm as SsprTaskSelectionForm;
                if (form == null)
                {
                    return this.CreateFailureForm("Todo:Localisation key", postbackUrl, cancelUrl);
                }

                if (form.IsResetPassword())
                {
                    return this.CreateForm("resetPassword", this.InitialUser, postbackUrl, cancelUrl);
                }

                if (form.IsUnlockAccount())
                {
                    return this.CreateForm("unlockAccount", this.InitialUser, postbackUrl, cancelUrl);
                }

                return this.CreateFailureForm("Todo:Localisation key", postbackUrl, cancelUrl);
            }

            return null;
        }
        #endregion GetNextForm

        #region QueryUserConfiguration
        /// <summary>
        /// Query if user can perform self-service account management.
        /// </summary>
        /// <param name="username">If username or user email</param>
        /// <param name="domain">If username, domain</param>
        public virtual int QueryUserConfiguration(string username, string domain)
        {
            FormsProtocolTracer.WriteVerbose("AccountManagement: base QueryUserConfiguration is called");
            return 1;
        }
        #endregion QueryUserConfiguration

        #region CreateForm
        /// <summary>
        /// Creates the specified self-service account management form to show.
        /// </summary>
        /// <param name="task">A self-service account management task.</param>
        /// <param name="userInfo">The initial value to apply to the forms for the login name or username, if available.</param>
        /// <param name="postbackUrl">The postback URL of the container hosting the account management forms.</param>
        /// <param name="cancelUrl">The cancellation URL of the container hosting the account management forms.</param>
        /// <returns>The next self-service account management form to display to the user.</returns>
        public abstract IForm CreateForm(string task, UserInfo userInfo, string postbackUrl, string cancelUrl);
        #endregion CreateForm

        #region CreateFailureForm
        /// <summary>
        /// Simplifies assosciating an error message to a failure response.
        /// </summary>
        /// <param name="localisationKey">The localisation key associated with the message to delivery to the user.</param>
        /// <param name="postbackUrl">The postback URL of the container hosting the account management forms.</param>
        /// <param name="cancelUrl">The cancellation URL of the container hosting the account management forms.</param>
        /// <returns>A FormsProtocol.Forms.FailureMessageForm instance.</returns>
        protected IForm CreateFailureForm(string localisationKey, string postbackUrl, string cancelUrl)
        {
            localisationKey = string.IsNullOrWhiteSpace(localisationKey) ? ExplicitFormsMessages.UnknownFailureTextKey : localisationKey;
            return new FailureMessageForm(
                this.FormsTemplateEngine,
                this.Cultures,
                new[] { new FormsMessage { MessageType = LabelType.error, LocalisationKey = localisationKey } },
                postbackUrl,
                cancelUrl);
        }
        #endregion CreateFailureForm
        #endregion Public properties and methods
    }
}
